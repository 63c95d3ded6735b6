/*
 * Defines the game-info message (type 3) and its factory. The message carries a version, the word
 * list's author and name, a host flag and a list of rule integers. ToBinary and FromBinary use the
 * same order, with author before name and a 16-bit count before the rule values.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.Net;
using com.garvilin.Common.IO;
using com.garvilin.Common.Log;

namespace com.garvilin.WeatherTyping.model {

    public class P2PMessageGameInfoFactory : P2PMessageFactory {

        public P2PMessage Create() {
            return new P2PMessageGameInfo();
        }
    }

    public class P2PMessageGameInfo : P2PMessage {
        public const int MessageType = 3;

        public int Version { get; set; }
        public string WordName { get; set; }
        public string WordAuthor { get; set; }
        public bool Host { get; set; }
        public List<int> Rule { get; set; }

        public P2PMessageGameInfo() {
            // Rule starts empty here, and FromBinary appends decoded values to this same list.
            Rule = new List<int>();
        }

        public override int GetMessageType() {
            return P2PMessageGameInfo.MessageType;
        }

        protected override void ToBinary(BinaryWriter writer) {
            StreamHelper.PutInt(writer, Version);
            StreamHelper.PutString(writer, WordAuthor);
            StreamHelper.PutString(writer, WordName);
            // Host goes out as the int 1 or 0; on reading, only exactly 1 counts as true.
            StreamHelper.PutInt(writer, Host ? 1 : 0);

            StreamHelper.PutShort(writer, (ushort) Rule.Count());
            foreach (int x in Rule) {
                StreamHelper.PutInt(writer, x);
            }
        }

        protected override void FromBinary(BinaryReader reader, int len) {
            Version = StreamHelper.GetInt(reader);
            WordAuthor = StreamHelper.GetString(reader);
            WordName = StreamHelper.GetString(reader);
            Host = StreamHelper.GetInt(reader) == 1;

            var count = StreamHelper.GetShort(reader);
            for (int i = 0; i < count; i++) {
                Rule.Add(StreamHelper.GetInt(reader));
            }
        }
    }
}
