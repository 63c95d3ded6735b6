/*
 * Defines the in-game action message (type 5) and the factory that produces empty instances of it.
 * ToBinary writes frame, time, time delta, composite state and the input list, then, when the
 * running version's IMPlugin() is true, a flags word with an optional input string and position.
 * FromBinary reads the fields back in the same order under the same IMPlugin() check, so both
 * peers must agree on that check for the layout to line up.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Generic;
using com.garvilin.Common.Net;
using com.garvilin.Common.IO;
using com.garvilin.WeatherTyping.game;

namespace com.garvilin.WeatherTyping.model {

    /// <summary>
    /// ゲーム内で発生したアクション情報
    /// </summary>
    public class P2PMessageActionFactory : P2PMessageFactory {

        /// <summary>
        /// Returns an empty message; its fields are filled later by FromBinary.
        /// </summary>
        public P2PMessage Create() {
            return new P2PMessageAction();
        }
    }

    public class P2PMessageAction : P2PMessage {
        public const int MessageType = 5;

        public override int GetMessageType() {
            return P2PMessageAction.MessageType;
        }

        /// <summary>
        /// フレーム
        /// </summary>
        public int Frame { get; set; }

        /// <summary>
        /// タイム
        /// </summary>
        public int Time { get; set; }

        /// <summary>
        /// タイムの差
        /// </summary>
        public int TimeDelta { get; set; }

        /// <summary>
        /// 合成
        /// </summary>
        public int Composite { get; set; }

        /// <summary>
        /// 入力内容
        /// </summary>
        public List<int> Input { get; set; }

        /// <summary>
        /// 入力された文字
        /// </summary>
        public string InputString { get; set; }

        /// <summary>
        /// InputString文字列中の選択位置
        /// </summary>
        public Nullable<int> Position { get; set; }

        protected override void ToBinary(BinaryWriter writer) {

            // フレーム
            StreamHelper.PutInt(writer, Frame);

            // タイム
            StreamHelper.PutInt(writer, Time);

            // TimeDeltaはラグか先行入力による、入力の揺れを表すため
            // 少ないビット数での送信でよい
            StreamHelper.PutShort(writer, (ushort)TimeDelta);

            // 合成はInputStateTypeEnumで表されるUInt16型の値
            StreamHelper.PutShort(writer, (ushort)Composite);

            // The list length goes out as a 16-bit prefix, and FromBinary reads it first to know
            // how many 32-bit entries follow.
            StreamHelper.PutShort(writer, (ushort)Input.Count());
            foreach (int x in Input) {
                StreamHelper.PutInt(writer, x);
            }

            // WeatherTyping 2.0.0以降ではInputStringを送信する
            if (VersionWeatherTyping.InstanceApp.IMPlugin()) {
                // Bit 1 marks that InputString is present and bit 0 that Position is present. For
                // example, a string with no position gives (1 << 1) + 0 = 2, and only the string
                // follows.
                ushort v = (ushort)(((InputString != null ? 1 : 0) << 1) + (Position.HasValue ? 1 : 0));
                StreamHelper.PutShort(writer, v);
                
                if(InputString != null) {
                    StreamHelper.PutString(writer, InputString);
                }
                if(Position.HasValue){
                    StreamHelper.PutInt(writer, Position.Value);
                }
            }
        }

        protected override void FromBinary(BinaryReader reader, int len) {
            Frame = StreamHelper.GetInt(reader);
            Time = StreamHelper.GetInt(reader);
            // TimeDelta was written as the ushort of an int, so going back through short restores
            // negative values: -3 goes out as 65533 and comes back as -3.
            TimeDelta = (short)StreamHelper.GetShort(reader);
            Composite = StreamHelper.GetShort(reader);
            ushort n = StreamHelper.GetShort(reader);

            Input = new List<int>();
            for (int i = 0; i < n; i++) {
                Input.Add(StreamHelper.GetInt(reader));
            }

            // Both are cleared before the optional section, so a message read without it leaves
            // them null rather than keeping stale values.
            InputString = null;
            Position = null;
            if (VersionWeatherTyping.InstanceApp.IMPlugin()) {
                ushort v = StreamHelper.GetShort(reader);
                if((v & 2) == 2){
                    InputString = StreamHelper.GetString(reader);
                }
                if((v & 1) == 1){
                    Position = StreamHelper.GetInt(reader);
                }
            }
        }
    }
}
