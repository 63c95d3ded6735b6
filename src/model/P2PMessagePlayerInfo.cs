/*
 * Defines the player-info message (type 4) and its factory. The wire layout depends on several
 * checks on VersionWeatherTyping.InstanceApp: NameInPlayerInfo, EnableInputMethodAuthor, IMPlugin
 * and, when reading, EnableInputShiftKana. Without IMPlugin the built-in QwertyJP and DvorakJP
 * methods travel under the names Qwerty and Dvorak, with an extra one-byte array holding the
 * keyboard. FromBinary undoes that mapping, so the two methods must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Net;
using com.garvilin.Common.IO;
using com.garvilin.WeatherTyping.game;
using com.garvilin.Common.Security;
using com.garvilin.Common.Resource;
using com.garvilin.Common.Primitive;
using System.IO;

namespace com.garvilin.WeatherTyping.model {

    public class P2PMessagePlayerInfoFactory : P2PMessageFactory {
        public P2PMessage Create() {
            return new P2PMessagePlayerInfo();
        }
    }

    public class P2PMessagePlayerInfo : P2PMessage {
        public const int MessageType = 4;

        public string PlayerName { get; set; }
        public Color PlayerColor { get; set; }
        public int Handicap { get; set; }
        public int Level { get; set; }
        public string InputMethodName { get; set; }
        public string InputMethodAuthor { get; set; }
        public int InputMethodVersion { get; set; }
        public Dictionary<string,Nullable<double>> InputMethodWeight { get; set; }
        public byte[] KeyCustom { get; set; }
        public byte[] InputCustom { get; set; }
        public string InputKeyboardName { get; set; }
        public string InputKeyboardAuthor { get; set; }
        public int InputKeyboardVersion { get; set; }

        public override int GetMessageType() {
            return P2PMessagePlayerInfo.MessageType;
        }

        protected override void ToBinary(BinaryWriter writer) {
            if (VersionWeatherTyping.InstanceApp.NameInPlayerInfo()) {
                StreamHelper.PutString(writer, PlayerName);
            }

            // The colour goes out as its string form, and FromBinary rebuilds it with new
            // Color(string).
            StreamHelper.PutString(writer, PlayerColor.ToString());
            StreamHelper.PutInt(writer, Handicap);
            StreamHelper.PutInt(writer, Level);

            // The rename is stored back into InputMethodName, so it also changes this object, not
            // only the bytes written.
            if (!VersionWeatherTyping.InstanceApp.IMPlugin()
                && InputMethodAuthor == KnownSignature.GarvilinSystem) {

                if (InputMethodName == "QwertyJP") {
                    InputMethodName = "Qwerty";
                } else if (InputMethodName == "DvorakJP") {
                    InputMethodName = "Dvorak";
                }
            }

            // With author support, author and name are sent separately, plus the version under
            // IMPlugin. Otherwise a single ID from InputMethodIDFromAuthorName is sent, which the
            // reader splits with InputMethodAuthorFromID and InputMethodNameFromID.
            if (VersionWeatherTyping.InstanceApp.EnableInputMethodAuthor()) {
                StreamHelper.PutString(writer, InputMethodAuthor);
                StreamHelper.PutString(writer, InputMethodName);
                if (VersionWeatherTyping.InstanceApp.IMPlugin()) {
                    StreamHelper.PutInt(writer, InputMethodVersion);
                }
            } else {
                StreamHelper.PutString(writer, VersionWeatherTyping.InputMethodIDFromAuthorName(InputMethodAuthor, InputMethodName));
            }

            if (VersionWeatherTyping.InstanceApp.IMPlugin()) {
                // Each weight goes out as its key followed by the value times ten, truncated to an
                // int. For example, 1.25 is sent as 12 and read back as 1.2.
                StreamHelper.PutInt(writer, InputMethodWeight.Count());
                foreach (KeyValuePair<string, Nullable<double>> x in InputMethodWeight) {
                    StreamHelper.PutString(writer, x.Key);
                    StreamHelper.PutInt(writer, (int)(x.Value * 10));
                }
            }

            // In the layout without IMPlugin, built-in Qwerty and Dvorak get an extra one-byte
            // array before KeyCustom. It holds 0 when the keyboard name equals the localized KB106
            // string and 1 otherwise, and FromBinary reads it as the first byte array.
            if (!VersionWeatherTyping.InstanceApp.IMPlugin()
                &&
                InputMethodAuthor == KnownSignature.GarvilinSystem
                &&
                InputMethodName == "Qwerty") {

                if (InputKeyboardName == ResourceManager.Instance.GetString("KB106")) {
                    StreamHelper.PutBytes(writer, new byte[]{ 0 });
                } else {
                    StreamHelper.PutBytes(writer, new byte[] { 1 });
                }
            } else if (!VersionWeatherTyping.InstanceApp.IMPlugin()
                &&
                InputMethodAuthor == KnownSignature.GarvilinSystem
                &&
                InputMethodName == "Dvorak") {
                if (InputKeyboardName == ResourceManager.Instance.GetString("KB106")) {
                    StreamHelper.PutBytes(writer, new byte[] { 0 });
                } else {
                    StreamHelper.PutBytes(writer, new byte[] { 1 });
                }
            }

            StreamHelper.PutBytes(writer, KeyCustom);

            StreamHelper.PutBytes(writer, InputCustom);


            // Keyboard author, name and version are written only in the IMPlugin layout; otherwise
            // the reader derives them.
            if (VersionWeatherTyping.InstanceApp.IMPlugin()) {
                StreamHelper.PutString(writer, InputKeyboardAuthor);
                StreamHelper.PutString(writer, InputKeyboardName);
                StreamHelper.PutInt(writer, InputKeyboardVersion);
            }
        }

        protected override void FromBinary(BinaryReader reader, int len) {
            if (VersionWeatherTyping.InstanceApp.NameInPlayerInfo()) {
                PlayerName = StreamHelper.GetString(reader);
            }
            PlayerColor = new Color(StreamHelper.GetString(reader));
            Handicap = StreamHelper.GetInt(reader);
            Level = StreamHelper.GetInt(reader);

            if (VersionWeatherTyping.InstanceApp.EnableInputMethodAuthor()) {
                InputMethodAuthor = StreamHelper.GetString(reader);
                InputMethodName = StreamHelper.GetString(reader);

                // The version is read from the wire under IMPlugin. Otherwise it is 2 for the
                // built-in JISかな method when shift-kana is enabled, and 1 in every other case.
                if (VersionWeatherTyping.InstanceApp.IMPlugin()) {
                    InputMethodVersion = StreamHelper.GetInt(reader);
                } else if (VersionWeatherTyping.InstanceApp.EnableInputShiftKana()
                    && InputMethodAuthor == KnownSignature.GarvilinSystem && InputMethodName == "JISかな") {
                    InputMethodVersion = 2;
                } else {
                    InputMethodVersion = 1;
                }
            } else {
                string methodID = StreamHelper.GetString(reader);
                InputMethodAuthor = VersionWeatherTyping.InputMethodAuthorFromID(methodID);
                InputMethodName = VersionWeatherTyping.InputMethodNameFromID(methodID);
                InputMethodVersion = 1;
            }

            if (VersionWeatherTyping.InstanceApp.IMPlugin()) {
                int count = StreamHelper.GetInt(reader);

                InputMethodWeight = new Dictionary<string, double?>();
                for (int i = 0; i < count; i++) {
                    string key = StreamHelper.GetString(reader);
                    // Dividing by 10.0 reverses the writer's scaling, so 12 becomes 1.2.
                    InputMethodWeight[key] = StreamHelper.GetInt(reader) / 10.0;
                }
            }

            KeyCustom = StreamHelper.GetBytes(reader);

            InputCustom = StreamHelper.GetBytes(reader);

            // Without IMPlugin, no keyboard data is on the wire, so the author is set to the
            // built-in signature and the version to 1.
            if (VersionWeatherTyping.InstanceApp.IMPlugin()) {
                InputKeyboardAuthor = StreamHelper.GetString(reader);
                InputKeyboardName = StreamHelper.GetString(reader);
                InputKeyboardVersion = StreamHelper.GetInt(reader);
            } else {
                InputKeyboardAuthor = KnownSignature.GarvilinSystem;
                InputKeyboardVersion = 1;
                // This reverses the rename in ToBinary, so built-in Qwerty is known as QwertyJP
                // inside the program again.
                if (InputMethodAuthor == KnownSignature.GarvilinSystem && InputMethodName == "Qwerty") {
                    InputMethodName = "QwertyJP";
                    // For these methods the first byte array holds the keyboard flag: missing,
                    // empty or 0 means KB106, anything else KB101. The key mapping and the input
                    // custom follow it.
                    if (KeyCustom == null || KeyCustom.Length == 0 || KeyCustom[0] == 0) {
                        InputKeyboardName = ResourceManager.Instance.GetString("KB106");
                    } else {
                        InputKeyboardName = ResourceManager.Instance.GetString("KB101");
                    }
                    // The flag array took the KeyCustom slot, so the arrays move down one and the
                    // remaining array is read here; without this, the next field would be misread.
                    KeyCustom = InputCustom;
                    InputCustom = StreamHelper.GetBytes(reader);
                } else if (InputMethodAuthor == KnownSignature.GarvilinSystem && InputMethodName == "Dvorak") {
                    InputMethodName = "DvorakJP";
                    if (KeyCustom == null || KeyCustom.Length == 0 || KeyCustom[0] == 0) {
                        InputKeyboardName = ResourceManager.Instance.GetString("KB106");
                    } else {
                        InputKeyboardName = ResourceManager.Instance.GetString("KB101");
                    }
                    KeyCustom = InputCustom;
                    InputCustom = StreamHelper.GetBytes(reader);
                } else {
                    // Every other method in this layout is given the KB106 keyboard.
                    InputKeyboardName = ResourceManager.Instance.GetString("KB106");
                }
            }
        }
    }
}
