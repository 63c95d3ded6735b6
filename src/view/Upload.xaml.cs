/*
 * Collects ranking credentials in a popup and uploads a play record to an online ranking, either
 * under an existing account, after creating an account, or instead changes an account's password.
 * The private Mode property picks one of three forms: it refills the name and password fields from
 * WeatherTypingConfig or clears them, and raises change notices for the mode flags and Title.
 * IsExecuteEnabled checks the fields for the current mode, and its getter also writes the matching
 * message into Error. Text and password edits call UpdateProperty, which asks the bound view to
 * read IsExecuteEnabled again. OnExecute calls WTRankingManager, saves the used values back to the
 * config and switches the form to existing-user mode.
 */
namespace com.garvilin.WeatherTyping.view
{
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using com.garvilin.Common.Resource;
    using com.garvilin.Common.UI;
    using com.garvilin.WeatherTyping.game;
    using com.garvilin.WeatherTyping.model.ranking;
    using com.garvilin.WeatherTyping.model.history;

    /// <summary>
    /// Interaction logic for Upload.xaml
    /// </summary>
    public partial class Upload : CustomPopup, INotifyPropertyChanged
    {
        /// <summary>
        /// One manager serves every execution of this popup; OnExecute awaits its Init each time
        /// before any call to it.
        /// </summary>
        private WTRankingManager _manager = new WTRankingManager();

        /// <summary>
        /// No field initializer, so the mode starts as ExistingUser, the enum's zero value, without
        /// the setter's field loading or notices having run.
        /// </summary>
        private UploadMode _mode;
        private string _error;

        /// <summary>
        /// The setter is the only place that raises notices for the mode flags and Title, so modes
        /// must be changed through it and not through _mode.
        /// </summary>
        private UploadMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;

                if (_mode == UploadMode.CreateUser)
                {
                    this.PlayerName = string.Empty;
                    this.PlayerPassword = string.Empty;
                    this.PlayerPasswordConfirm = string.Empty;
                    this.PlayerPasswordNew = string.Empty;
                }
                else if (_mode == UploadMode.ExistingUser)
                {
                    // Existing-user mode refills all three stored values, including the
                    // confirmation, so an earlier upload can be repeated without retyping.
                    this.PlayerName = WeatherTypingConfig.Instance.PlayerName;
                    this.PlayerPassword = WeatherTypingConfig.Instance.PlayerPassword;
                    this.PlayerPasswordConfirm = WeatherTypingConfig.Instance.PlayerPasswordConfirm;
                    this.PlayerPasswordNew = string.Empty;
                }
                else if (_mode == UploadMode.ChangeUser)
                {
                    this.PlayerName = WeatherTypingConfig.Instance.PlayerName;
                    this.PlayerPassword = WeatherTypingConfig.Instance.PlayerPassword;
                    this.PlayerPasswordConfirm = string.Empty;
                    this.PlayerPasswordNew = string.Empty;
                }

                // Title and the three Is... flags have no setters and are computed from _mode, so
                // they are announced here on every mode change.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsCreateUser"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsExistingUser"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsChangeUser"));
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Title"));
                }

                // Refreshing IsExecuteEnabled last makes its getter rerun with the refilled fields
                // and update Error for the new mode.
                this.UpdateProperty();
            }
        }

        /// <summary>
        /// Yields null only when _mode is none of the three UploadMode values.
        /// </summary>
        public string Title
        {
            get
            {
                if (this.IsCreateUser)
                {
                    return ResourceManager.Instance.GetString("UploadCreate");
                }
                else if (this.IsExistingUser)
                {
                    return ResourceManager.Instance.GetString("UploadExisting");
                }
                else if (this.IsChangeUser)
                {
                    return ResourceManager.Instance.GetString("UploadChange");
                }
                else
                {
                    return null;
                }
            }
        }

        public string _playerName = "";

        public string PlayerName
        {
            get { return this._playerName; }
            set
            {
                this._playerName = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PlayerName"));
                }
            }
        }

        /// <summary>
        /// This property and the two below read and write the PasswordBox controls directly and
        /// raise no PropertyChanged; edits reach the view through OnPasswordChanged instead.
        /// </summary>
        public string PlayerPassword
        {
            get
            {
                return this._password.Password;
            }
            set
            {
                this._password.Password = value;
            }
        }

        public string PlayerPasswordConfirm
        {
            get
            {
                return this._passwordConfirm.Password;
            }
            set
            {
                this._passwordConfirm.Password = value;
            }
        }

        public string PlayerPasswordNew
        {
            get
            {
                return this._passwordNew.Password;
            }
            set
            {
                this._passwordNew.Password = value;
            }
        }
        public string _playerLink = "";

        public string PlayerLink
        {
            get
            {
                return this._playerLink;
            }
            set
            {
                this._playerLink = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PlayerLink"));
                }
            }
        }

        /// <summary>
        /// The history record that RegisterRanking uploads; it is passed on as set, without a null
        /// check here.
        /// </summary>
        public HistoryItem Item
        {
            get;
            set;
        }

        /// <summary>
        /// Implements INotifyPropertyChanged interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="Upload"/> class.
        /// </summary>
        public Upload()
        {
            this.InitializeComponent();
            // Makes the popup its own binding source, so the XAML binds straight to the properties
            // above.
            this.DataContext = this;
        }

        public virtual bool IsCreateUser
        {
            get { return this._mode == UploadMode.CreateUser; }
        }

        public virtual bool IsExistingUser
        {
            get { return this._mode == UploadMode.ExistingUser; }
        }

        public virtual bool IsChangeUser
        {
            get { return this._mode == UploadMode.ChangeUser; }
        }

        /// <summary>
        /// Written as a side effect of reading IsExecuteEnabled, so it shows the first failed check
        /// or empty text.
        /// </summary>
        public string Error
        {
            get { return this._error; }

            set
            {
                this._error = value;

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Error"));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether Executes is possible.
        /// </summary>
        public bool IsExecuteEnabled
        {
            get
            {
                // Checks stop at the first failure. Example: in create mode with name "a",
                // password "x" and confirmation "y", the name and password pass, the confirmation
                // is not empty, and it differs from "x", so the getter sets
                // ErrorPlayerPasswordMatch and returns false.
                if (this.PlayerName == string.Empty)
                {
                    this.Error = ResourceManager.Instance.GetString("ErrorPlayerName");
                    return false;
                }
                if (this.PlayerPassword == string.Empty)
                {
                    this.Error = ResourceManager.Instance.GetString("ErrorPlayerPassword");
                    return false;
                }

                if (this.IsCreateUser)
                {
                    if (this.PlayerPasswordConfirm == string.Empty)
                    {
                        this.Error = ResourceManager.Instance.GetString("ErrorPlayerPasswordConfirm");
                        return false;
                    }
                    if (this.PlayerPasswordConfirm != this.PlayerPassword)
                    {
                        this.Error = ResourceManager.Instance.GetString("ErrorPlayerPasswordMatch");
                        return false;
                    }
                }
                // In change mode the confirmation is compared with the new password, not the
                // current one; an empty confirmation then fails as a mismatch.
                if (this.IsChangeUser)
                {
                    if (this.PlayerPasswordNew == string.Empty)
                    {
                        this.Error = ResourceManager.Instance.GetString("ErrorPlayerNewPassword");
                        return false;
                    }
                    if (this.PlayerPasswordConfirm != this.PlayerPasswordNew)
                    {
                        this.Error = ResourceManager.Instance.GetString("ErrorPlayerPasswordMatch");
                        return false;
                    }
                }

                // Clearing Error on success removes a message left by an earlier failed check.
                this.Error = "";
                return true;
            }
        }

        /// <summary>
        /// Updates the property.
        /// </summary>
        protected void UpdateProperty()
        {
            // The notice is raised through UIDispatcher, so the bound getter, and with it the
            // Error update, runs wherever that helper dispatches the work.
            UIDispatcher.UIDispatch(() =>
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsExecuteEnabled"));
                }
            });
        }

        /// <summary>
        /// Calls the text changed event procedure.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event argument.</param>
        protected void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdateProperty();
        }

        /// <summary>
        /// Password boxes give no bindable text change, so this handler does the same refresh as
        /// OnTextChanged.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            this.UpdateProperty();
        }

        /// <summary>
        /// Calls the Execute procedure.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Event argument.</param>
        protected async void OnExecute(object sender, RoutedEventArgs e)
        {
            try
            {
                // Init finishes before any config write or account call, so an exception from it
                // leaves the config as it was.
                await _manager.Init();

                // Name, link and confirmation are saved before the server calls, so they stay
                // saved even when a later call throws; the password is saved only after success.
                WeatherTypingConfig.Instance.PlayerName = this.PlayerName;
                WeatherTypingConfig.Instance.PlayerLink = this.PlayerLink;
                WeatherTypingConfig.Instance.PlayerPasswordConfirm = this.PlayerPasswordConfirm;

                // The popup closes before the awaited server calls, so it is already hidden while
                // they run and when an error is reported.
                this.IsOpen = false;

                // 登録
                if (IsChangeUser)
                {
                    // Sends the current and the new password read from the controls; the name and
                    // link go with them.
                    await this._manager.ChangeUser(this.PlayerName, this._password.Password, this._passwordNew.Password, this.PlayerLink);
                    await WeatherTypingApplication.Instance.OnInformation(ResourceManager.Instance.GetString("RankingChanged"));

                    // The new password becomes the stored one, so the ExistingUser reload below
                    // puts it into the password field.
                    WeatherTypingConfig.Instance.PlayerPassword = this.PlayerPasswordNew;

                    this.Mode = UploadMode.ExistingUser;
                }
                else
                {
                    // A new account is created first, then the record is registered under that
                    // same name and password.
                    if (this.IsCreateUser)
                    {
                        await this._manager.CreateUser(this.PlayerName, this._password.Password, this.PlayerLink);
                    }
                    await this._manager.RegisterRanking(this.Item, this.PlayerName, this._password.Password);
                    await WeatherTypingApplication.Instance.OnInformation(ResourceManager.Instance.GetString("RankingUploaded"));

                    WeatherTypingConfig.Instance.PlayerPassword = this.PlayerPassword;

                    this.Mode = UploadMode.ExistingUser;
                }
                this.IsOpen = false;
            }
            catch (Exception exception)
            {
                // Any failure in Init, the account calls or the ranking upload ends here and is
                // reported through OnError with the exception's message.
                this.IsOpen = false;
                WeatherTypingApplication.Instance.OnError(exception.Message);
            }
        }

        /// <summary>
        /// It is checked whether it is being edited.
        /// </summary>
        /// <returns>It is Staying It is true.</returns>
        public bool IsEdit()
        {
            // Focus counts as editing only in the password, confirmation and link controls.
            if (this._password.IsFocused)
            {
                return true;
            }
            if (this._passwordConfirm.IsFocused)
            {
                return true;
            }
            if (this._link.IsFocused)
            {
                return true;
            }
            return false;
        }

        private void OnKey(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Return runs the same upload as the button, and only while the button is enabled.
                case Key.Return:
                    if (this.IsExecuteEnabled)
                    {
                        // Null sender and arguments are passed because OnExecute reads neither of
                        // them.
                        this.OnExecute(null, null);
                    }
                    break;

                // Escape is marked handled so the key does not travel further once the popup
                // closes; Return is not marked.
                case Key.Escape:
                    this.IsOpen = false;
                    e.Handled = true;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// These three handlers only switch the form; each clears or refills the fields through the
        /// Mode setter.
        /// </summary>
        private void OnNewPlayer(object sender, RoutedEventArgs e)
        {
            this.Mode = UploadMode.CreateUser;
        }

        private void OnExistPlayer(object sender, RoutedEventArgs e)
        {
            this.Mode = UploadMode.ExistingUser;
        }

        private void OnChangePlayer(object sender, RoutedEventArgs e)
        {
            this.Mode = UploadMode.ChangeUser;
        }

        /// <summary>
        /// Upload mode.
        /// </summary>
        private enum UploadMode
        {
            /// <summary>
            /// ExistingUser is zero, so it is also the value _mode holds before any mode is set.
            /// </summary>
            ExistingUser = 0,
            CreateUser = 1,
            ChangeUser = 2,
        }
    }
}
