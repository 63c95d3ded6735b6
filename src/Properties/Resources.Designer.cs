namespace com.garvilin.WeatherTyping.Properties {
    
    
    /// <summary>
    ///   厳密に型指定されたリソース クラスは、文字列をローカライズするためなどに使用します。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("com.garvilin.WeatherTyping.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string AddTips {
            get {
                return ResourceManager.GetString("AddTips", resourceCulture);
            }
        }
        public static string AdminProcess {
            get {
                return ResourceManager.GetString("AdminProcess", resourceCulture);
            }
        }
        public static string BattleHelp {
            get {
                return ResourceManager.GetString("BattleHelp", resourceCulture);
            }
        }
        public static string ButtonBack {
            get {
                return ResourceManager.GetString("ButtonBack", resourceCulture);
            }
        }
        public static string ButtonCancel {
            get {
                return ResourceManager.GetString("ButtonCancel", resourceCulture);
            }
        }
        public static string ButtonChange
        {
            get
            {
                return ResourceManager.GetString("ButtonChange", resourceCulture);
            }
        }
        public static string ButtonComment {
            get {
                return ResourceManager.GetString("ButtonComment", resourceCulture);
            }
        }
        public static string ButtonDelete
        {
            get
            {
                return ResourceManager.GetString("ButtonDelete", resourceCulture);
            }
        }
        public static string ButtonEnd {
            get {
                return ResourceManager.GetString("ButtonEnd", resourceCulture);
            }
        }
        public static string ButtonImport
        {
            get
            {
                return ResourceManager.GetString("ButtonImport", resourceCulture);
            }
        }
        public static string ButtonLogoff {
            get {
                return ResourceManager.GetString("ButtonLogoff", resourceCulture);
            }
        }
        public static string ButtonOK
        {
            get
            {
                return ResourceManager.GetString("ButtonOK", resourceCulture);
            }
        }
        public static string ButtonOption {
            get {
                return ResourceManager.GetString("ButtonOption", resourceCulture);
            }
        }
        public static string ButtonReplay {
            get {
                return ResourceManager.GetString("ButtonReplay", resourceCulture);
            }
        }
        public static string ButtonRule {
            get {
                return ResourceManager.GetString("ButtonRule", resourceCulture);
            }
        }
        public static string ButtonSpeeddown {
            get {
                return ResourceManager.GetString("ButtonSpeeddown", resourceCulture);
            }
        }
        public static string ButtonSpeedup {
            get {
                return ResourceManager.GetString("ButtonSpeedup", resourceCulture);
            }
        }
        public static string ButtonStart {
            get {
                return ResourceManager.GetString("ButtonStart", resourceCulture);
            }
        }
        public static string ButtonUpload {
            get {
                return ResourceManager.GetString("ButtonUpload", resourceCulture);
            }
        }
        public static string CancelLink {
            get {
                return ResourceManager.GetString("CancelLink", resourceCulture);
            }
        }
        public static string ChangeLink {
            get {
                return ResourceManager.GetString("ChangeLink", resourceCulture);
            }
        }
        public static string ChangePassword {
            get {
                return ResourceManager.GetString("ChangePassword", resourceCulture);
            }
        }
        public static string ChangePasswordConfirm {
            get {
                return ResourceManager.GetString("ChangePasswordConfirm", resourceCulture);
            }
        }
        public static string ChangePlayer {
            get {
                return ResourceManager.GetString("ChangePlayer", resourceCulture);
            }
        }
        public static string ChangeStatus {
            get {
                return ResourceManager.GetString("ChangeStatus", resourceCulture);
            }
        }
        public static string ConfigFile
        {
            get
            {
                return ResourceManager.GetString("ConfigFile", resourceCulture);
            }
        }
        public static string ConfigPlayerNameDefault
        {
            get
            {
                return ResourceManager.GetString("ConfigPlayerNameDefault", resourceCulture);
            }
        }
        public static string ConnectChange {
            get {
                return ResourceManager.GetString("ConnectChange", resourceCulture);
            }
        }
        public static string ConnectChanged {
            get {
                return ResourceManager.GetString("ConnectChanged", resourceCulture);
            }
        }
        public static string ConnectClientInternet {
            get {
                return ResourceManager.GetString("ConnectClientInternet", resourceCulture);
            }
        }
        public static string ConnectClientLan {
            get {
                return ResourceManager.GetString("ConnectClientLan", resourceCulture);
            }
        }
        public static string ConnectClientStart
        {
            get
            {
                return ResourceManager.GetString("ConnectClientStart", resourceCulture);
            }
        }
        public static string ConnectExistPlayer1 {
            get {
                return ResourceManager.GetString("ConnectExistPlayer1", resourceCulture);
            }
        }
        public static string ConnectExistPlayer2 {
            get {
                return ResourceManager.GetString("ConnectExistPlayer2", resourceCulture);
            }
        }
        public static string ConnectExistPlayer3 {
            get {
                return ResourceManager.GetString("ConnectExistPlayer3", resourceCulture);
            }
        }
        public static string ConnectGameNameWatermark {
            get {
                return ResourceManager.GetString("ConnectGameNameWatermark", resourceCulture);
            }
        }
        public static string ConnectGuide {
            get {
                return ResourceManager.GetString("ConnectGuide", resourceCulture);
            }
        }
        public static string ConnectHostNameWatermark {
            get {
                return ResourceManager.GetString("ConnectHostNameWatermark", resourceCulture);
            }
        }
        public static string ConnectJoin
        {
            get
            {
                return ResourceManager.GetString("ConnectJoin", resourceCulture);
            }
        }
        public static string ConnectLink {
            get {
                return ResourceManager.GetString("ConnectLink", resourceCulture);
            }
        }
        public static string ConnectMethodGuide {
            get {
                return ResourceManager.GetString("ConnectMethodGuide", resourceCulture);
            }
        }
        public static string ConnectMethodInternet {
            get {
                return ResourceManager.GetString("ConnectMethodInternet", resourceCulture);
            }
        }
        public static string ConnectMethodInternetDetail {
            get {
                return ResourceManager.GetString("ConnectMethodInternetDetail", resourceCulture);
            }
        }
        public static string ConnectMethodInternetGuide {
            get {
                return ResourceManager.GetString("ConnectMethodInternetGuide", resourceCulture);
            }
        }
        public static string ConnectMethodLan {
            get {
                return ResourceManager.GetString("ConnectMethodLan", resourceCulture);
            }
        }
        public static string ConnectMethodLanDetail {
            get {
                return ResourceManager.GetString("ConnectMethodLanDetail", resourceCulture);
            }
        }
        public static string ConnectMethodLanGuide {
            get {
                return ResourceManager.GetString("ConnectMethodLanGuide", resourceCulture);
            }
        }
        public static string ConnectMethodLobby {
            get {
                return ResourceManager.GetString("ConnectMethodLobby", resourceCulture);
            }
        }
        public static string ConnectMethodLobbyDetail {
            get {
                return ResourceManager.GetString("ConnectMethodLobbyDetail", resourceCulture);
            }
        }
        public static string ConnectMethodLobbyGuide {
            get {
                return ResourceManager.GetString("ConnectMethodLobbyGuide", resourceCulture);
            }
        }
        public static string ConnectMethodNo {
            get {
                return ResourceManager.GetString("ConnectMethodNo", resourceCulture);
            }
        }
        public static string ConnectMethodReplay {
            get {
                return ResourceManager.GetString("ConnectMethodReplay", resourceCulture);
            }
        }
        public static string ConnectNewPlayer1 {
            get {
                return ResourceManager.GetString("ConnectNewPlayer1", resourceCulture);
            }
        }
        public static string ConnectNewPlayer2 {
            get {
                return ResourceManager.GetString("ConnectNewPlayer2", resourceCulture);
            }
        }
        public static string ConnectNewPlayer3 {
            get {
                return ResourceManager.GetString("ConnectNewPlayer3", resourceCulture);
            }
        }
        public static string ConnectPlayerChangePassword {
            get {
                return ResourceManager.GetString("ConnectPlayerChangePassword", resourceCulture);
            }
        }
        public static string ConnectPlayerInfo {
            get {
                return ResourceManager.GetString("ConnectPlayerInfo", resourceCulture);
            }
        }
        public static string ConnectPlayerName {
            get {
                return ResourceManager.GetString("ConnectPlayerName", resourceCulture);
            }
        }
        public static string ConnectPlayerNameWatermark {
            get {
                return ResourceManager.GetString("ConnectPlayerNameWatermark", resourceCulture);
            }
        }
        public static string ConnectPlayerPassword {
            get {
                return ResourceManager.GetString("ConnectPlayerPassword", resourceCulture);
            }
        }
        public static string ConnectPlayerPasswordConfirmWatermark {
            get {
                return ResourceManager.GetString("ConnectPlayerPasswordConfirmWatermark", resourceCulture);
            }
        }
        public static string ConnectPlayerPasswordNewWatermark {
            get {
                return ResourceManager.GetString("ConnectPlayerPasswordNewWatermark", resourceCulture);
            }
        }
        public static string ConnectPlayerPasswordWatermark {
            get {
                return ResourceManager.GetString("ConnectPlayerPasswordWatermark", resourceCulture);
            }
        }
        public static string ConnectServerClient {
            get {
                return ResourceManager.GetString("ConnectServerClient", resourceCulture);
            }
        }
        public static string ConnectServerClientNo {
            get {
                return ResourceManager.GetString("ConnectServerClientNo", resourceCulture);
            }
        }
        public static string ConnectServerClientYes {
            get {
                return ResourceManager.GetString("ConnectServerClientYes", resourceCulture);
            }
        }
        public static string ConnectServerInternet {
            get {
                return ResourceManager.GetString("ConnectServerInternet", resourceCulture);
            }
        }
        public static string ConnectServerLan {
            get {
                return ResourceManager.GetString("ConnectServerLan", resourceCulture);
            }
        }
        public static string ConnectServerStart
        {
            get
            {
                return ResourceManager.GetString("ConnectServerStart", resourceCulture);
            }
        }
        public static string Copyright1 {
            get {
                return ResourceManager.GetString("Copyright1", resourceCulture);
            }
        }
        public static string Copyright2 {
            get {
                return ResourceManager.GetString("Copyright2", resourceCulture);
            }
        }
        public static string Copyright3 {
            get {
                return ResourceManager.GetString("Copyright3", resourceCulture);
            }
        }
        public static string DeleteTips {
            get {
                return ResourceManager.GetString("DeleteTips", resourceCulture);
            }
        }
        public static string ErrorAlreadyStarted {
            get {
                return ResourceManager.GetString("ErrorAlreadyStarted", resourceCulture);
            }
        }
        public static string ErrorConfig {
            get {
                return ResourceManager.GetString("ErrorConfig", resourceCulture);
            }
        }
        public static string ErrorDisconnect {
            get {
                return ResourceManager.GetString("ErrorDisconnect", resourceCulture);
            }
        }
        public static string ErrorGameKey {
            get {
                return ResourceManager.GetString("ErrorGameKey", resourceCulture);
            }
        }
        public static string ErrorHostName {
            get {
                return ResourceManager.GetString("ErrorHostName", resourceCulture);
            }
        }
        public static string ErrorInitApp {
            get {
                return ResourceManager.GetString("ErrorInitApp", resourceCulture);
            }
        }
        public static string ErrorInputKeyboard
        {
            get
            {
                return ResourceManager.GetString("ErrorInputKeyboard", resourceCulture);
            }
        }
        public static string ErrorInputKeyboardCorrupt
        {
            get
            {
                return ResourceManager.GetString("ErrorInputKeyboardCorrupt", resourceCulture);
            }
        }
        public static string ErrorInputKeyboardNew
        {
            get
            {
                return ResourceManager.GetString("ErrorInputKeyboardNew", resourceCulture);
            }
        }
        public static string ErrorInputMethod {
            get {
                return ResourceManager.GetString("ErrorInputMethod", resourceCulture);
            }
        }
        public static string ErrorInputMethodCorrupt {
            get {
                return ResourceManager.GetString("ErrorInputMethodCorrupt", resourceCulture);
            }
        }
        public static string ErrorInputMethodNew {
            get {
                return ResourceManager.GetString("ErrorInputMethodNew", resourceCulture);
            }
        }
        public static string ErrorInputMethodNoModule {
            get {
                return ResourceManager.GetString("ErrorInputMethodNoModule", resourceCulture);
            }
        }
        public static string ErrorInvalidReplay {
            get {
                return ResourceManager.GetString("ErrorInvalidReplay", resourceCulture);
            }
        }
        public static string ErrorInvalidVersion {
            get {
                return ResourceManager.GetString("ErrorInvalidVersion", resourceCulture);
            }
        }
        public static string ErrorLanguage {
            get {
                return ResourceManager.GetString("ErrorLanguage", resourceCulture);
            }
        }
        public static string ErrorMakeWord {
            get {
                return ResourceManager.GetString("ErrorMakeWord", resourceCulture);
            }
        }
        public static string ErrorNewReplay {
            get {
                return ResourceManager.GetString("ErrorNewReplay", resourceCulture);
            }
        }
        public static string ErrorNoInputKeyboard {
            get {
                return ResourceManager.GetString("ErrorNoInputKeyboard", resourceCulture);
            }
        }
        public static string ErrorNoInputMethod {
            get {
                return ResourceManager.GetString("ErrorNoInputMethod", resourceCulture);
            }
        }
        public static string ErrorNoUser {
            get {
                return ResourceManager.GetString("ErrorNoUser", resourceCulture);
            }
        }
        public static string ErrorNoWord {
            get {
                return ResourceManager.GetString("ErrorNoWord", resourceCulture);
            }
        }
        public static string ErrorPlayerLimit {
            get {
                return ResourceManager.GetString("ErrorPlayerLimit", resourceCulture);
            }
        }
        public static string ErrorPlayerName {
            get {
                return ResourceManager.GetString("ErrorPlayerName", resourceCulture);
            }
        }
        public static string ErrorPlayerNewPassword {
            get {
                return ResourceManager.GetString("ErrorPlayerNewPassword", resourceCulture);
            }
        }
        public static string ErrorPlayerPassword {
            get {
                return ResourceManager.GetString("ErrorPlayerPassword", resourceCulture);
            }
        }
        public static string ErrorPlayerPasswordConfirm
        {
            get
            {
                return ResourceManager.GetString("ErrorPlayerPasswordConfirm", resourceCulture);
            }
        }
        public static string ErrorPlayerPasswordMatch
        {
            get
            {
                return ResourceManager.GetString("ErrorPlayerPasswordMatch", resourceCulture);
            }
        }
        public static string ErrorPluginLoad {
            get {
                return ResourceManager.GetString("ErrorPluginLoad", resourceCulture);
            }
        }
        public static string ErrorPluginSecurity {
            get {
                return ResourceManager.GetString("ErrorPluginSecurity", resourceCulture);
            }
        }
        public static string ErrorRankingRegister {
            get {
                return ResourceManager.GetString("ErrorRankingRegister", resourceCulture);
            }
        }
        public static string ErrorReplayCorrupt {
            get {
                return ResourceManager.GetString("ErrorReplayCorrupt", resourceCulture);
            }
        }
        public static string ErrorReplayOpen {
            get {
                return ResourceManager.GetString("ErrorReplayOpen", resourceCulture);
            }
        }
        public static string ErrorReplaySave {
            get {
                return ResourceManager.GetString("ErrorReplaySave", resourceCulture);
            }
        }
        public static string ErrorScoreCorrupt {
            get {
                return ResourceManager.GetString("ErrorScoreCorrupt", resourceCulture);
            }
        }
        public static string ErrorScoreLoad {
            get {
                return ResourceManager.GetString("ErrorScoreLoad", resourceCulture);
            }
        }
        public static string ErrorScoreNew {
            get {
                return ResourceManager.GetString("ErrorScoreNew", resourceCulture);
            }
        }
        public static string ErrorScoreSave {
            get {
                return ResourceManager.GetString("ErrorScoreSave", resourceCulture);
            }
        }
        public static string ErrorUserAuth {
            get {
                return ResourceManager.GetString("ErrorUserAuth", resourceCulture);
            }
        }
        public static string ErrorUserChange {
            get {
                return ResourceManager.GetString("ErrorUserChange", resourceCulture);
            }
        }
        public static string ErrorUserCreate {
            get {
                return ResourceManager.GetString("ErrorUserCreate", resourceCulture);
            }
        }
        public static string ErrorUserExist
        {
            get
            {
                return ResourceManager.GetString("ErrorUserExist", resourceCulture);
            }
        }
        public static string ErrorWebRanking {
            get {
                return ResourceManager.GetString("ErrorWebRanking", resourceCulture);
            }
        }
        public static string ErrorWordCheck {
            get {
                return ResourceManager.GetString("ErrorWordCheck", resourceCulture);
            }
        }
        public static string ErrorWordCorrupt {
            get {
                return ResourceManager.GetString("ErrorWordCorrupt", resourceCulture);
            }
        }
        public static string ErrorWordCount {
            get {
                return ResourceManager.GetString("ErrorWordCount", resourceCulture);
            }
        }
        public static string ErrorWordCountRange {
            get {
                return ResourceManager.GetString("ErrorWordCountRange", resourceCulture);
            }
        }
        public static string ErrorWordLoad {
            get {
                return ResourceManager.GetString("ErrorWordLoad", resourceCulture);
            }
        }
        public static string ErrorWordNew {
            get {
                return ResourceManager.GetString("ErrorWordNew", resourceCulture);
            }
        }
        public static string FolderChat {
            get {
                return ResourceManager.GetString("FolderChat", resourceCulture);
            }
        }
        public static string FolderImage {
            get {
                return ResourceManager.GetString("FolderImage", resourceCulture);
            }
        }
        public static string FolderInputMethod {
            get {
                return ResourceManager.GetString("FolderInputMethod", resourceCulture);
            }
        }
        public static string FolderReplay {
            get {
                return ResourceManager.GetString("FolderReplay", resourceCulture);
            }
        }
        public static string FolderSound {
            get {
                return ResourceManager.GetString("FolderSound", resourceCulture);
            }
        }
        public static string FolderWord {
            get {
                return ResourceManager.GetString("FolderWord", resourceCulture);
            }
        }
        public static string GameAccuracy {
            get {
                return ResourceManager.GetString("GameAccuracy", resourceCulture);
            }
        }
        public static string GameSlash {
            get {
                return ResourceManager.GetString("GameSlash", resourceCulture);
            }
        }
        public static string GameSpeed {
            get {
                return ResourceManager.GetString("GameSpeed", resourceCulture);
            }
        }
        public static string GameTotal {
            get {
                return ResourceManager.GetString("GameTotal", resourceCulture);
            }
        }
        public static string GameWords {
            get {
                return ResourceManager.GetString("GameWords", resourceCulture);
            }
        }
        public static string GraphAccuracy {
            get {
                return ResourceManager.GetString("GraphAccuracy", resourceCulture);
            }
        }
        public static string GraphSpeed {
            get {
                return ResourceManager.GetString("GraphSpeed", resourceCulture);
            }
        }
        public static string HistoryName {
            get {
                return ResourceManager.GetString("HistoryName", resourceCulture);
            }
        }
        public static string HostLink {
            get {
                return ResourceManager.GetString("HostLink", resourceCulture);
            }
        }
        public static string ImageBattle {
            get {
                return ResourceManager.GetString("ImageBattle", resourceCulture);
            }
        }
        public static string ImageCPU {
            get {
                return ResourceManager.GetString("ImageCPU", resourceCulture);
            }
        }
        public static string ImagePreference {
            get {
                return ResourceManager.GetString("ImagePreference", resourceCulture);
            }
        }
        public static string ImageRanking {
            get {
                return ResourceManager.GetString("ImageRanking", resourceCulture);
            }
        }
        public static string ImageReplay {
            get {
                return ResourceManager.GetString("ImageReplay", resourceCulture);
            }
        }
        public static string ImageResult {
            get {
                return ResourceManager.GetString("ImageResult", resourceCulture);
            }
        }
        public static string ImageSingle {
            get {
                return ResourceManager.GetString("ImageSingle", resourceCulture);
            }
        }
        public static string InputKeyboardExt {
            get {
                return ResourceManager.GetString("InputKeyboardExt", resourceCulture);
            }
        }
        public static string InputMethod50 {
            get {
                return ResourceManager.GetString("InputMethod50", resourceCulture);
            }
        }
        public static string InputMethodAndroid {
            get {
                return ResourceManager.GetString("InputMethodAndroid", resourceCulture);
            }
        }
        public static string InputMethodCustomize {
            get {
                return ResourceManager.GetString("InputMethodCustomize", resourceCulture);
            }
        }
        public static string InputMethodDvorak {
            get {
                return ResourceManager.GetString("InputMethodDvorak", resourceCulture);
            }
        }
        public static string InputMethodExt {
            get {
                return ResourceManager.GetString("InputMethodExt", resourceCulture);
            }
        }
        public static string InputMethodIOS {
            get {
                return ResourceManager.GetString("InputMethodIOS", resourceCulture);
            }
        }
        public static string InputMethodJISKana {
            get {
                return ResourceManager.GetString("InputMethodJISKana", resourceCulture);
            }
        }
        public static string InputMethodKeyEdit {
            get {
                return ResourceManager.GetString("InputMethodKeyEdit", resourceCulture);
            }
        }
        public static string InputMethodLevelPrefix {
            get {
                return ResourceManager.GetString("InputMethodLevelPrefix", resourceCulture);
            }
        }
        public static string InputMethodNICOLA {
            get {
                return ResourceManager.GetString("InputMethodNICOLA", resourceCulture);
            }
        }
        public static string InputMethodNicolaLeft {
            get {
                return ResourceManager.GetString("InputMethodNicolaLeft", resourceCulture);
            }
        }
        public static string InputMethodNicolaRight {
            get {
                return ResourceManager.GetString("InputMethodNicolaRight", resourceCulture);
            }
        }
        public static string InputMethodQwerty {
            get {
                return ResourceManager.GetString("InputMethodQwerty", resourceCulture);
            }
        }
        public static string InputMethodUnknown {
            get {
                return ResourceManager.GetString("InputMethodUnknown", resourceCulture);
            }
        }
        public static string ItemValue {
            get {
                return ResourceManager.GetString("ItemValue", resourceCulture);
            }
        }
        public static string KB101 {
            get {
                return ResourceManager.GetString("KB101", resourceCulture);
            }
        }
        public static string KB106 {
            get {
                return ResourceManager.GetString("KB106", resourceCulture);
            }
        }
        public static string KeyNoShift {
            get {
                return ResourceManager.GetString("KeyNoShift", resourceCulture);
            }
        }
        public static string KeyShift {
            get {
                return ResourceManager.GetString("KeyShift", resourceCulture);
            }
        }
        public static string KeyShift1 {
            get {
                return ResourceManager.GetString("KeyShift1", resourceCulture);
            }
        }
        public static string KeyShift2 {
            get {
                return ResourceManager.GetString("KeyShift2", resourceCulture);
            }
        }
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        public static string NotifyBattle {
            get {
                return ResourceManager.GetString("NotifyBattle", resourceCulture);
            }
        }
        public static string OfficialWord {
            get {
                return ResourceManager.GetString("OfficialWord", resourceCulture);
            }
        }
        public static string OKLink {
            get {
                return ResourceManager.GetString("OKLink", resourceCulture);
            }
        }
        public static string OpenScoreFilter {
            get {
                return ResourceManager.GetString("OpenScoreFilter", resourceCulture);
            }
        }
        public static string OptionDesc {
            get {
                return ResourceManager.GetString("OptionDesc", resourceCulture);
            }
        }
        public static string OptionIdleTime {
            get {
                return ResourceManager.GetString("OptionIdleTime", resourceCulture);
            }
        }
        public static string OptionIgnores {
            get {
                return ResourceManager.GetString("OptionIgnores", resourceCulture);
            }
        }
        public static string OptionKeywords {
            get {
                return ResourceManager.GetString("OptionKeywords", resourceCulture);
            }
        }
        public static string OptionLevel {
            get {
                return ResourceManager.GetString("OptionLevel", resourceCulture);
            }
        }
        public static string OptionLevelAuto {
            get {
                return ResourceManager.GetString("OptionLevelAuto", resourceCulture);
            }
        }
        public static string PlayerLimit {
            get {
                return ResourceManager.GetString("PlayerLimit", resourceCulture);
            }
        }
        public static string PluginDisplayFormat1
        {
            get
            {
                return ResourceManager.GetString("PluginDisplayFormat1", resourceCulture);
            }
        }
        public static string PluginDisplayFormat2
        {
            get
            {
                return ResourceManager.GetString("PluginDisplayFormat2", resourceCulture);
            }
        }
        public static string PluginDisplayFormat3
        {
            get
            {
                return ResourceManager.GetString("PluginDisplayFormat3", resourceCulture);
            }
        }
        public static string PluginExt {
            get {
                return ResourceManager.GetString("PluginExt", resourceCulture);
            }
        }
        public static string PreferenceLanguageEnglish {
            get {
                return ResourceManager.GetString("PreferenceLanguageEnglish", resourceCulture);
            }
        }
        public static string PreferenceLanguageJapanese {
            get {
                return ResourceManager.GetString("PreferenceLanguageJapanese", resourceCulture);
            }
        }
        public static string PreferenceMenuLanguage {
            get {
                return ResourceManager.GetString("PreferenceMenuLanguage", resourceCulture);
            }
        }
        public static string PreferenceMenuLanguageDescription {
            get {
                return ResourceManager.GetString("PreferenceMenuLanguageDescription", resourceCulture);
            }
        }
        public static string PreferenceOpenPort {
            get {
                return ResourceManager.GetString("PreferenceOpenPort", resourceCulture);
            }
        }
        public static string PreferenceOpenPortDescription {
            get {
                return ResourceManager.GetString("PreferenceOpenPortDescription", resourceCulture);
            }
        }
        public static string PreferenceOpenPortEveryTime {
            get {
                return ResourceManager.GetString("PreferenceOpenPortEveryTime", resourceCulture);
            }
        }
        public static string PreferenceOpenPortKeep {
            get {
                return ResourceManager.GetString("PreferenceOpenPortKeep", resourceCulture);
            }
        }
        public static string PreferenceOpenPortNotOpen {
            get {
                return ResourceManager.GetString("PreferenceOpenPortNotOpen", resourceCulture);
            }
        }
        public static string ProxyID {
            get {
                return ResourceManager.GetString("ProxyID", resourceCulture);
            }
        }
        public static string ProxyPassword {
            get {
                return ResourceManager.GetString("ProxyPassword", resourceCulture);
            }
        }
        public static string RankDetail {
            get {
                return ResourceManager.GetString("RankDetail", resourceCulture);
            }
        }
        public static string RankHeaderAccuracy {
            get {
                return ResourceManager.GetString("RankHeaderAccuracy", resourceCulture);
            }
        }
        public static string RankHeaderComment {
            get {
                return ResourceManager.GetString("RankHeaderComment", resourceCulture);
            }
        }
        public static string RankHeaderComplete {
            get {
                return ResourceManager.GetString("RankHeaderComplete", resourceCulture);
            }
        }
        public static string RankHeaderDate
        {
            get
            {
                return ResourceManager.GetString("RankHeaderDate", resourceCulture);
            }
        }
        public static string RankHeaderDetail {
            get {
                return ResourceManager.GetString("RankHeaderDetail", resourceCulture);
            }
        }
        public static string RankHeaderInputMethodName {
            get {
                return ResourceManager.GetString("RankHeaderInputMethodName", resourceCulture);
            }
        }
        public static string RankHeaderName {
            get {
                return ResourceManager.GetString("RankHeaderName", resourceCulture);
            }
        }
        public static string RankHeaderRank {
            get {
                return ResourceManager.GetString("RankHeaderRank", resourceCulture);
            }
        }
        public static string RankHeaderSpeed {
            get {
                return ResourceManager.GetString("RankHeaderSpeed", resourceCulture);
            }
        }
        public static string RankHeaderTotal {
            get {
                return ResourceManager.GetString("RankHeaderTotal", resourceCulture);
            }
        }
        public static string RankHeaderWordName {
            get {
                return ResourceManager.GetString("RankHeaderWordName", resourceCulture);
            }
        }
        public static string RankHeaderWords {
            get {
                return ResourceManager.GetString("RankHeaderWords", resourceCulture);
            }
        }
        public static string RankHelp {
            get {
                return ResourceManager.GetString("RankHelp", resourceCulture);
            }
        }
        public static string RankingChanged {
            get {
                return ResourceManager.GetString("RankingChanged", resourceCulture);
            }
        }
        public static string RankingMenuHistory {
            get {
                return ResourceManager.GetString("RankingMenuHistory", resourceCulture);
            }
        }
        public static string RankingMenuLocal {
            get {
                return ResourceManager.GetString("RankingMenuLocal", resourceCulture);
            }
        }
        public static string RankingMenuWeb {
            get {
                return ResourceManager.GetString("RankingMenuWeb", resourceCulture);
            }
        }
        public static string RankingUploaded {
            get {
                return ResourceManager.GetString("RankingUploaded", resourceCulture);
            }
        }
        public static string RemoveStatus {
            get {
                return ResourceManager.GetString("RemoveStatus", resourceCulture);
            }
        }
        public static string ReplayDelExt {
            get {
                return ResourceManager.GetString("ReplayDelExt", resourceCulture);
            }
        }
        public static string ReplayExt {
            get {
                return ResourceManager.GetString("ReplayExt", resourceCulture);
            }
        }
        public static string ReplayName {
            get {
                return ResourceManager.GetString("ReplayName", resourceCulture);
            }
        }
        public static string RuleCPUInputMethod {
            get {
                return ResourceManager.GetString("RuleCPUInputMethod", resourceCulture);
            }
        }
        public static string RuleCPUInputMethodAuto {
            get {
                return ResourceManager.GetString("RuleCPUInputMethodAuto", resourceCulture);
            }
        }
        public static string RuleCPUInputMethodDescription {
            get {
                return ResourceManager.GetString("RuleCPUInputMethodDescription", resourceCulture);
            }
        }
        public static string RuleCPUSpeed {
            get {
                return ResourceManager.GetString("RuleCPUSpeed", resourceCulture);
            }
        }
        public static string RuleCPUSpeedDescription {
            get {
                return ResourceManager.GetString("RuleCPUSpeedDescription", resourceCulture);
            }
        }
        public static string RuleInputKeyboard {
            get {
                return ResourceManager.GetString("RuleInputKeyboard", resourceCulture);
            }
        }
        public static string RuleInputKeyboardDescription {
            get {
                return ResourceManager.GetString("RuleInputKeyboardDescription", resourceCulture);
            }
        }
        public static string RuleInputMethod {
            get {
                return ResourceManager.GetString("RuleInputMethod", resourceCulture);
            }
        }
        public static string RuleInputMethodDescription {
            get {
                return ResourceManager.GetString("RuleInputMethodDescription", resourceCulture);
            }
        }
        public static string RulePlayer {
            get {
                return ResourceManager.GetString("RulePlayer", resourceCulture);
            }
        }
        public static string RulePlayerDescription {
            get {
                return ResourceManager.GetString("RulePlayerDescription", resourceCulture);
            }
        }
        public static string RulePlayerNameWatermark
        {
            get
            {
                return ResourceManager.GetString("RulePlayerNameWatermark", resourceCulture);
            }
        }
        public static string RuleReplayLocal {
            get {
                return ResourceManager.GetString("RuleReplayLocal", resourceCulture);
            }
        }
        public static string RuleReplayLocalDescription {
            get {
                return ResourceManager.GetString("RuleReplayLocalDescription", resourceCulture);
            }
        }
        public static string RuleReplayLocalNo {
            get {
                return ResourceManager.GetString("RuleReplayLocalNo", resourceCulture);
            }
        }
        public static string RuleReplayLocalYes {
            get {
                return ResourceManager.GetString("RuleReplayLocalYes", resourceCulture);
            }
        }
        public static string RuleWinAll {
            get {
                return ResourceManager.GetString("RuleWinAll", resourceCulture);
            }
        }
        public static string RuleWinAllDescription {
            get {
                return ResourceManager.GetString("RuleWinAllDescription", resourceCulture);
            }
        }
        public static string RuleWinAllTotalPoint {
            get {
                return ResourceManager.GetString("RuleWinAllTotalPoint", resourceCulture);
            }
        }
        public static string RuleWinAllTotalPointDescription {
            get {
                return ResourceManager.GetString("RuleWinAllTotalPointDescription", resourceCulture);
            }
        }
        public static string RuleWinAllWords {
            get {
                return ResourceManager.GetString("RuleWinAllWords", resourceCulture);
            }
        }
        public static string RuleWinAllWordsDescription {
            get {
                return ResourceManager.GetString("RuleWinAllWordsDescription", resourceCulture);
            }
        }
        public static string RuleWord {
            get {
                return ResourceManager.GetString("RuleWord", resourceCulture);
            }
        }
        public static string RuleWordCount {
            get {
                return ResourceManager.GetString("RuleWordCount", resourceCulture);
            }
        }
        public static string RuleWordCountDescription {
            get {
                return ResourceManager.GetString("RuleWordCountDescription", resourceCulture);
            }
        }
        public static string RuleWordDescription {
            get {
                return ResourceManager.GetString("RuleWordDescription", resourceCulture);
            }
        }
        public static string ScoreTypeAndroid {
            get {
                return ResourceManager.GetString("ScoreTypeAndroid", resourceCulture);
            }
        }
        public static string ScoreTypeAndroidTablet
        {
            get
            {
                return ResourceManager.GetString("ScoreTypeAndroidTablet", resourceCulture);
            }
        }
        public static string ScoreTypeIPad
        {
            get
            {
                return ResourceManager.GetString("ScoreTypeIPad", resourceCulture);
            }
        }
        public static string ScoreTypeIPhone
        {
            get
            {
                return ResourceManager.GetString("ScoreTypeIPhone", resourceCulture);
            }
        }
        public static string ScoreTypeUnknown
        {
            get
            {
                return ResourceManager.GetString("ScoreTypeUnknown", resourceCulture);
            }
        }
        public static string ScoreWords {
            get {
                return ResourceManager.GetString("ScoreWords", resourceCulture);
            }
        }
        public static string SoundClick {
            get {
                return ResourceManager.GetString("SoundClick", resourceCulture);
            }
        }
        public static string SoundCount {
            get {
                return ResourceManager.GetString("SoundCount", resourceCulture);
            }
        }
        public static string SoundMiss {
            get {
                return ResourceManager.GetString("SoundMiss", resourceCulture);
            }
        }
        public static string SoundOk {
            get {
                return ResourceManager.GetString("SoundOk", resourceCulture);
            }
        }
        public static string SoundStart {
            get {
                return ResourceManager.GetString("SoundStart", resourceCulture);
            }
        }
        public static string SoundType {
            get {
                return ResourceManager.GetString("SoundType", resourceCulture);
            }
        }
        public static string StatusGame
        {
            get
            {
                return ResourceManager.GetString("StatusGame", resourceCulture);
            }
        }
        public static string StatusNone
        {
            get
            {
                return ResourceManager.GetString("StatusNone", resourceCulture);
            }
        }
        public static string StatusRetired
        {
            get
            {
                return ResourceManager.GetString("StatusRetired", resourceCulture);
            }
        }
        public static string StatusWaiting
        {
            get
            {
                return ResourceManager.GetString("StatusWaiting", resourceCulture);
            }
        }
        public static string Title
        {
            get
            {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        public static string TitleCPUDetail {
            get {
                return ResourceManager.GetString("TitleCPUDetail", resourceCulture);
            }
        }
        public static string TitleCPUName {
            get {
                return ResourceManager.GetString("TitleCPUName", resourceCulture);
            }
        }
        public static string TitlePreferenceDetail {
            get {
                return ResourceManager.GetString("TitlePreferenceDetail", resourceCulture);
            }
        }
        public static string TitlePreferenceName {
            get {
                return ResourceManager.GetString("TitlePreferenceName", resourceCulture);
            }
        }
        public static string TitleRecordDetail {
            get {
                return ResourceManager.GetString("TitleRecordDetail", resourceCulture);
            }
        }
        public static string TitleRecordName {
            get {
                return ResourceManager.GetString("TitleRecordName", resourceCulture);
            }
        }
        public static string TitleSingleDetail {
            get {
                return ResourceManager.GetString("TitleSingleDetail", resourceCulture);
            }
        }
        public static string TitleSingleName {
            get {
                return ResourceManager.GetString("TitleSingleName", resourceCulture);
            }
        }
        public static string TitleURL {
            get {
                return ResourceManager.GetString("TitleURL", resourceCulture);
            }
        }
        public static string UploadChange {
            get {
                return ResourceManager.GetString("UploadChange", resourceCulture);
            }
        }
        public static string UploadCreate {
            get {
                return ResourceManager.GetString("UploadCreate", resourceCulture);
            }
        }
        public static string UploadExisting {
            get {
                return ResourceManager.GetString("UploadExisting", resourceCulture);
            }
        }
        public static string UploadExistPlayer1 {
            get {
                return ResourceManager.GetString("UploadExistPlayer1", resourceCulture);
            }
        }
        public static string UploadExistPlayer2 {
            get {
                return ResourceManager.GetString("UploadExistPlayer2", resourceCulture);
            }
        }
        public static string UploadExistPlayer3 {
            get {
                return ResourceManager.GetString("UploadExistPlayer3", resourceCulture);
            }
        }
        public static string UploadNewPlayer1 {
            get {
                return ResourceManager.GetString("UploadNewPlayer1", resourceCulture);
            }
        }
        public static string UploadNewPlayer2 {
            get {
                return ResourceManager.GetString("UploadNewPlayer2", resourceCulture);
            }
        }
        public static string UploadNewPlayer3 {
            get {
                return ResourceManager.GetString("UploadNewPlayer3", resourceCulture);
            }
        }
        public static string UploadNewPlayer4 {
            get {
                return ResourceManager.GetString("UploadNewPlayer4", resourceCulture);
            }
        }
        public static string UploadNewPlayer5 {
            get {
                return ResourceManager.GetString("UploadNewPlayer5", resourceCulture);
            }
        }
        public static string UploadNewPlayer6 {
            get {
                return ResourceManager.GetString("UploadNewPlayer6", resourceCulture);
            }
        }
        public static string UploadNewPlayer7 {
            get {
                return ResourceManager.GetString("UploadNewPlayer7", resourceCulture);
            }
        }
        public static string WarningDeleteScore {
            get {
                return ResourceManager.GetString("WarningDeleteScore", resourceCulture);
            }
        }
        public static string WarningLink {
            get {
                return ResourceManager.GetString("WarningLink", resourceCulture);
            }
        }
        public static string WordExt {
            get {
                return ResourceManager.GetString("WordExt", resourceCulture);
            }
        }
    }
}
