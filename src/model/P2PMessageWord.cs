/*
 * Defines the word message (type 6) and its factory. The message carries the kanji and hiragana
 * forms of a word, and a language string only when EnableWordLanguage() is true. Both methods
 * check the same flag, so sender and receiver must agree on it.
 */
using System.Text;
using com.garvilin.Common.Net;
using com.garvilin.Common.IO;
using System.IO;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.model {
    public class P2PMessageWordFactory : P2PMessageFactory {

        public P2PMessage Create() {
            return new P2PMessageWord();
        }
    }

    public class P2PMessageWord : P2PMessage {
        public const int MessageType = 6;

        /// <summary>
        /// カテゴリ
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// 漢字
        /// </summary>
        public string Kanji { get; set; }

        /// <summary>
        /// ひらがな
        /// </summary>
        public string Hira { get; set; }

        public override int GetMessageType() {
            return P2PMessageWord.MessageType;
        }

        protected override void ToBinary(BinaryWriter writer) {
            StreamHelper.PutString(writer, Kanji);
            StreamHelper.PutString(writer, Hira);

            // Language comes last, so the layout without it is exactly the first two strings.
            if (VersionWeatherTyping.InstanceApp.EnableWordLanguage()) {
                StreamHelper.PutString(writer, Language);
            }
        }

        protected override void FromBinary(BinaryReader reader, int len) {
            Kanji = StreamHelper.GetString(reader);
            Hira = StreamHelper.GetString(reader);

            // When the flag is off, Language is left as it was, null for a newly created message.
            if (VersionWeatherTyping.InstanceApp.EnableWordLanguage()) {
                Language = StreamHelper.GetString(reader);
            }
        }
    }
}
