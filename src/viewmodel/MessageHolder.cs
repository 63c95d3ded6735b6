/*
 * Keeps replay messages in a list, saves and loads them as a replay file, and steps through them
 * in order during playback. Write gzips a check code, the app version, a message count and each
 * message's player ID and bytes. It then writes a CheckSize-byte header computed by getCheck over
 * that gzip data, followed by the Filter-encoded body. Read reverses this, recomputes the header
 * from the decoded body to reject corrupt files, and refills the list. Current, Next and Reset
 * share one enumerator field, and currentInit and IsEnd track its state.
 */
using System.Collections.Generic;
using com.garvilin.Common.Net;
using com.garvilin.Common;
using com.garvilin.Common.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System;
using com.garvilin.Common.Log;
using com.garvilin.Common.Resource;

namespace com.garvilin.WeatherTyping.viewmodel
{
    /// <summary>
    /// リプレイのデータ、Enumeratorのホルダー
    /// </summary>
    public class MessageHolder
    {
        /// <summary>
        /// 初期化状態
        /// </summary>
        private bool currentInit;
        /// <summary>
        /// メッセージ群のEnumerator
        /// </summary>
        private List<P2PMessage>.Enumerator current;
        /// <summary>
        /// 終了状態
        /// </summary>
        public bool IsEnd { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        private List<P2PMessage> messages = new List<P2PMessage>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MessageHolder()
        {
            this.IsEnd = false;
        }
        /// <summary>
        /// サイズ
        /// </summary>
        public int Size { get { return this.messages.Count; } }
        /// <summary>
        /// 追加
        /// </summary>
        /// <param name="message"></param>
        public void Add(P2PMessage message)
        {
            this.messages.Add(message);
        }
        /// <summary>
        /// クリア
        /// </summary>
        public void Clear()
        {
            // Clearing currentInit makes the next Current call build a fresh enumerator over the
            // new list contents.
            this.IsEnd = false;
            this.currentInit = false;
            this.messages.Clear();
        }
        /// <summary>
        /// 読み込み
        /// resource hashcode
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public async Task<string> Read(com.garvilin.Common.IO.File file)
        {
            var messagecode = "";

            // Loading replaces any messages already held rather than appending to them.
            this.Clear();

            var messageBuilder = new P2PMessageBuilder();
            using (var stream = file.GetInputStream())
            {
                // The file starts with a fixed-size check header written by Write; its bytes are
                // compared after decoding.
                byte[] checkbin = new byte[CommonNative.CheckSize];
                stream.Read(checkbin, 0, checkbin.Length);

                // Everything after the header is the encoded body, so a 100-byte file with a
                // 16-byte header leaves 84 body bytes.
                long size = stream.Length - checkbin.Length;
                var decordbin = new byte[size];

                await stream.ReadAsync(decordbin, 0, (int)size);

                //デコード
                {
                    long outsize = 0;
                    // This call passes no output buffer, and the code then sizes dec from outsize,
                    // so it is used only to learn the decoded length.
                    var ret = CommonNative.Instance.Functions.Filter(2, decordbin, size, null, ref outsize, false); //dec
                    if (ret != 0)
                    {
                        LogWriter.Instance.Out("MessageHolder:Read:" + ret.ToString("x"));
                        throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen"));
                    }

                    var dec = new byte[outsize];
                    // The second call fills dec, and outsize holds the number of bytes to use from
                    // it.
                    ret = CommonNative.Instance.Functions.Filter(2, decordbin, size, dec, ref outsize, false); //dec
                    if (ret != 0)
                    {
                        LogWriter.Instance.Out("MessageHolder:Read:" + ret.ToString("x"));
                        throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen"));
                    }

                    //コードの作成
                    var check = new byte[CommonNative.CheckSize];
                    // The header is recomputed from the decoded bytes, mirroring Write, which
                    // computed it over the gzip data before encoding.
                    ret = CommonNative.Instance.Functions.getCheck(2, dec, (int)outsize, check, check.Length);
                    if (ret != 0)
                    {
                        LogWriter.Instance.Out("MessageHolder:getCheck:" + ret.ToString("x"));
                        throw new Exception(ResourceManager.Instance.GetString("ErrorReplayOpen"));
                    }

                    //コードの比較
                    if (!checkbin.SequenceEqual(check))
                    {
                        // A header mismatch is reported as a corrupt replay, while failures of the
                        // native calls above are reported as an open error.
                        LogWriter.Instance.Out("MessageHolder:Check");
                        throw new Exception(ResourceManager.Instance.GetString("ErrorReplayCorrupt"));
                    }

                    //実データの取得
                    using (var dstream = new MemoryStream(dec, 0, (int)outsize))
                    using (var gstream = new GZipStream(dstream, CompressionMode.Decompress))
                    using (var reader = new BinaryReader(gstream))
                    {
                        //リソース確認コード
                        messagecode = StreamHelper.GetString(reader);

                        //リプレイに必要なバージョン
                        var version = StreamHelper.GetInt(reader);

                        //バージョン比較
                        if (com.garvilin.WeatherTyping.game.VersionWeatherTyping.InstanceApp.GetVersion() < version)
                        {
                            // A replay whose required version is newer than the running app is
                            // refused. Equal or older versions go on to AdjustVersion.
                            throw new Exception(ResourceManager.Instance.GetString("ErrorNewReplay"));
                        }

                        //古いリプレイの場合
                        com.garvilin.WeatherTyping.game.VersionWeatherTyping.InstanceApp.AdjustVersion(version);

                        //メッセージ数
                        var messageCount = StreamHelper.GetInt(reader);

                        //メッセージ
                        for (var cnt = 0; cnt < messageCount; cnt++)
                        {
                            // Each record is a player ID string followed by a length-prefixed byte
                            // block, in the order Write puts them.
                            var id = StreamHelper.GetString(reader);
                            var data = StreamHelper.GetBytes(reader);

                            // Input may yield several messages, but only the first is kept. An
                            // empty result means the record could not be parsed.
                            var message = messageBuilder.Input(data, data.Length);

                            if (message.Count() < 1)
                            {
                                LogWriter.Instance.Out("MessageHolder:Load");
                                throw new Exception(ResourceManager.Instance.GetString("ErrorReplayCorrupt"));
                            }
                            // The player ID is stored beside the message bytes in the file, so it
                            // is restored onto the parsed message here.
                            message[0].PlayerID = id;
                            this.Add(message[0]);

                        }
                    }
                }
            }
            // This is the check code that Write received as checkCode, handed back so the caller
            // can compare it.
            return messagecode;
        }
        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="file"></param>
        public async Task Write(com.garvilin.Common.IO.File file, string checkCode)
        {
            var messageBuilder = new P2PMessageBuilder();
            using (var source = new MemoryStream())
            {
                // The writer and gzip stream are closed at the end of this block, flushing the
                // gzip trailer before source.ToArray reads the compressed bytes.
                // MemoryStream.ToArray still works after the stream is disposed.
                using (var stream = new GZipStream(source, CompressionMode.Compress))
                using (var writer = new BinaryWriter(stream))
                {
                    //メッセージの状態を保存
                    //認証ファイルのhash
                    StreamHelper.PutString(writer, checkCode);

                    //リプレイに必要なバージョン
                    StreamHelper.PutInt(writer, com.garvilin.WeatherTyping.game.VersionWeatherTyping.InstanceApp.GetVersion());

                    //保存するリプレイ数
                    StreamHelper.PutInt(writer, this.messages.Count);

                    //リプレイデータ
                    foreach (var message in this.messages)
                    {
                        // The field order here must stay identical to the read loop in Read: ID,
                        // then the Output bytes.
                        StreamHelper.PutString(writer, message.PlayerID);
                        var data = messageBuilder.Output(message);
                        StreamHelper.PutBytes(writer, data);
                    }
                }
                //出力
                byte[] buf = source.ToArray();

                using (var stream = file.GetOutputStream())
                {
                    //暗号化
                    {
                        //ヘッダー
                        byte[] header = new byte[CommonNative.CheckSize];
                        // The header is computed over the unencoded gzip buffer, which is what
                        // Read compares against after decoding.
                        var ret = CommonNative.Instance.Functions.getCheck(2, buf, buf.Length, header, header.Length);
                        if (ret != 0)
                        {
                            LogWriter.Instance.Out("MessageHolder:getCheck:" + ret.ToString("x"));
                            throw new Exception(ResourceManager.Instance.GetString("ErrorReplaySave"));
                        }

                        // The header is written unencoded so Read can take it off the front before
                        // decoding the rest.
                        await stream.WriteAsync(header, 0, header.Length);
                    }

                    //本体暗号化
                    {
                        long outsize = 0;
                        // This is the same two-step pattern as in Read: a call without a buffer to
                        // get outsize, then a call that fills enc. The true flag selects encoding.
                        var ret = CommonNative.Instance.Functions.Filter(2, buf, buf.Length, null, ref outsize, true);
                        if (ret != 0)
                        {
                            LogWriter.Instance.Out("MessageHolder:Write:" + ret.ToString("x"));
                            throw new Exception(ResourceManager.Instance.GetString("ErrorReplaySave"));
                        }

                        var enc = new byte[outsize];

                        ret = CommonNative.Instance.Functions.Filter(2, buf, buf.Length, enc, ref outsize, true);
                        if (ret != 0)
                        {
                            LogWriter.Instance.Out("MessageHolder:Write:" + ret.ToString("x"));
                            throw new Exception(ResourceManager.Instance.GetString("ErrorReplaySave"));
                        }

                        // The whole enc array is written, so the file length equals CheckSize plus
                        // outsize.
                        await stream.WriteAsync(enc, 0, enc.Length);
                    }
                }
            }
        }
        /// <summary>
        /// 現在の項目
        /// </summary>
        /// <returns></returns>
        public P2PMessage Current()
        {
            //初期化されていないときはResetする
            if (!this.currentInit)
            {
                // The enumerator is built lazily on first use. On an empty list Reset's MoveNext
                // fails and Current yields the default value, null.
                this.Reset();
            }
            //戻る
            return this.current.Current;
        }
        /// <summary>
        /// 次へ
        /// </summary>
        public void Next()
        {
            // Unlike Current, Next does not check currentInit, so Reset or Current is expected to
            // have set up the enumerator first. After the last message, IsEnd becomes true and
            // Current returns the default value.
            if (!this.current.MoveNext()) this.IsEnd = true;
        }
        /// <summary>
        /// 初期化
        /// </summary>
        public void Reset()
        {
            // List enumerators are invalidated by Add, Clear or Sort, so Reset must be called
            // again after changing the list, or MoveNext throws InvalidOperationException.
            this.current = this.messages.GetEnumerator();
            // The enumerator is advanced once here, so Current returns the first message
            // immediately without a Next call.
            this.current.MoveNext();
            this.currentInit = true;
            this.IsEnd = false;
        }
        /// <summary>
        /// ソート
        /// </summary>
        /// <param name="comp"></param>
        public void Sort(Comparison<P2PMessage> comp)
        {
            // Sorting changes the list version, so an enumerator created earlier must be rebuilt
            // with Reset before stepping further.
            this.messages.Sort(comp);
        }
    }
}
