/*
 * Serializes a history to a file. Each result that has a local score becomes a Result element,
 * with its player scores, histories and input-method weights nested inside. The XML document is
 * gzip-compressed in memory and passed through the native Filter routine in two calls, first to
 * size the output buffer and then to fill it. The filtered bytes are then written to the file's
 * output stream. Any failure along the way is rethrown as an IOException carrying the save-error
 * text and the original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.garvilin.Common.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.IO.Compression;
using com.garvilin.WeatherTyping.model.input;
using com.garvilin.Common.UI;

namespace com.garvilin.WeatherTyping.model.history
{
    public class HistoryWriterV2 : IHistoryWriter
    {
        /// <summary>
        /// Format version written on the Results root element, separate from the per-result Version
        /// attribute.
        /// </summary>
        private static int xml_version = 3;        

        public async Task Write(History history, File file) 
        {
            try
            {
                using ( var memoryStream = new System.IO.MemoryStream() )
                {
                    // Deferred query that runs when the Results element is built inside the lock.
                    // It drops results with no LocalScore and orders the rest by local TotalPoint,
                    // descending. Speed and accuracy histories go through Encode, and a null
                    // Languages list becomes an empty element. InputMethodName is written through
                    // UpdateLang while the Version attribute keeps the old number.
                    var results = from c in
                                      ( from x in history.Results
                                        select new { result = x as HistoryItem, historyItem = x as HistoryItem } )
                                  where c.result.LocalScore != null
                                  orderby c.result.LocalScore.TotalPoint descending
                                  select new XElement("Result",
                                      new XAttribute("Version", c.result.Version),
                                      new XElement("Date", c.result.Date),
                                      new XElement("Words", c.result.Words),
                                      new XElement("WordAuthor", c.result.WordAuthor),
                                      new XElement("WordLanguage", c.result.WordLanguage),
                                      new XElement("WordName", c.result.WordName),
                                      new XElement("Check", c.result.Check),
                                      new XElement("Replay", c.result.Replay),
                                      new XElement("Comment", c.result.Comment),
                                      new XElement("PlayerScores", 
                                          from y in c.result.PlayerScores
                                          select new{ score = y, playerScore = y as HistoryItem.PlayerScore} into ps
                                              select new XElement("PlayerScore",
                                                  new XElement("PlayerType", ps.playerScore.PlayerType),
                                                  new XElement("Name", ps.playerScore.Name),
                                                  new XElement("Color", ps.playerScore.Color.ToString()),
                                                  new XElement("Speed", ps.playerScore.Speed),
                                                  new XElement("SpeedHistory", Encode(ps.playerScore.SpeedHistory)),
                                                  new XElement("Accuracy", ps.playerScore.Accuracy),
                                                  new XElement("AccuracyHistory", Encode(ps.playerScore.AccuracyHistory)),
                                                  new XElement("Complete", ps.playerScore.Complete),
                                                  new XElement("CompleteHistory", string.Join(",", ps.playerScore.CompleteHistory)),
                                                  new XElement("Languages", string.Join(",", ps.playerScore.Languages ?? new List<string>())),
                                                  new XElement("InputMethodAuthor", ps.playerScore.InputMethodAuthor),
                                                  new XElement("InputMethodName", UpdateLang(c.result.Version, ps.playerScore.InputMethodName) ),
                                                  new XElement("InputMethodVersion", ps.playerScore.InputMethodVersion),
                                                  new XElement("InputMethodWeights", EncodeWeight(ps.playerScore)),
                                                  new XElement("TotalPoint", ps.playerScore.TotalPoint))))                                    
                                  ;

                    var xml = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));

                    // Building the root element enumerates the query, so this lock makes that pass
                    // over history.Results exclusive with any other code locking this writer
                    // instance.
                    lock (this)
                    {
                        xml.Add(new XElement("Results",
                            new XAttribute("Version", xml_version),
                            results));
                    }

                    // The gzip stream must be disposed before ToArray so that its final block and
                    // trailer reach the memory stream; disposing also closes the memory stream,
                    // which ToArray still allows.
                    using (GZipStream stream = new GZipStream(memoryStream, CompressionMode.Compress))
                    {
                        xml.Save(stream);
                    }
                    
                    var inBuf = memoryStream.ToArray();
                    Int64 outBufLen = 0;
                    // This first call passes no output buffer and only reports the needed size
                    // through outBufLen.
                    var status = com.garvilin.Common.CommonNative.Instance.Functions.Filter(2, inBuf, inBuf.Length, null, ref outBufLen, true);
                    if (status != 0)
                    {
                        // Logged in hex, then thrown as a load-error message that the outer catch
                        // wraps again.
                        com.garvilin.Common.Log.LogWriter.Instance.Out("HistoryWriterV2:Write:" + status.ToString("x"), com.garvilin.Common.Log.LogWriter.LogLevel.ERROR);
                        throw new Exception(com.garvilin.Common.Resource.ResourceManager.Instance.GetString("ErrorScoreLoad"));
                    }

                    // Sized from the first call; only the first outBufLen bytes, as left by the
                    // second call, are written to the file.
                    var outBuf = new byte[outBufLen];

                    status = com.garvilin.Common.CommonNative.Instance.Functions.Filter(2, inBuf, inBuf.Length, outBuf, ref outBufLen, true);
                    if (status != 0)
                    {
                        com.garvilin.Common.Log.LogWriter.Instance.Out("HistoryWriterV2:Write:" + status.ToString("x"), com.garvilin.Common.Log.LogWriter.LogLevel.ERROR);
                        throw new Exception(com.garvilin.Common.Resource.ResourceManager.Instance.GetString("ErrorScoreLoad"));
                    }

                    using (System.IO.Stream fileStream = file.GetOutputStream())
                    {
                        await fileStream.WriteAsync(outBuf, 0, (int)outBufLen);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the native-filter errors above, reaches callers as an
                // IOException whose text is the save-error message followed by the inner message
                // in brackets.
                throw new System.IO.IOException(com.garvilin.Common.Resource.ResourceManager.Instance.GetString("ErrorScoreSave") + "[" + ex.Message + "]");
            }
        }

        /// <summary>
        /// Same mapping as HistoryItem.UpdateLang: for versions up to 404, QwertyEN and QwertyJP
        /// become Qwerty, and DvorakEN and DvorakJP become Dvorak.
        /// </summary>
        private string UpdateLang(int version, string inputMethodName)
        {
            if (version <= 404)
            {
                if (inputMethodName == "QwertyEN" || inputMethodName == "QwertyJP")
                {
                    return "Qwerty";
                }
                if (inputMethodName == "DvorakEN" || inputMethodName == "DvorakJP")
                {
                    return "Dvorak";
                }
            }

            return inputMethodName;
        }                

        /// <summary>
        /// Keeps missing entries as empty slots so that positions survive; e.g. [120, null, 95]
        /// becomes "120,,95".
        /// </summary>
        private string Encode(List<int?> items)
        {
            return string.Join(",", items.Select(item => item == null ? "" : item.ToString()));
        }


        /// <summary>
        /// Yields one Weight element per language. A score with no stored weights falls back to the
        /// version-1 input method with the same author and name, and yields none unless exactly one
        /// such method exists.
        /// </summary>
        private IEnumerable<XElement> EncodeWeight(HistoryItem.PlayerScore score)
        {
            var weight = score.InputMethodWeight;
            
            if (weight == null)
            {
                var query = from x in InputMethodFactory.InputMethods
                            where x.Author == score.InputMethodAuthor
                                && x.Name == score.InputMethodName
                                && x.Version == 1
                            select x;

                if ( query.Count () == 1)
                {
                    weight = query.First().Weight;
                }
                else
                {
                    weight = new Dictionary<string, double?>();
                }
                
            }

            // Each value is floored to one decimal and formatted with the invariant culture, so
            // the decimal point is always a dot; e.g. 0.87 becomes "0.8" and -0.25 becomes "-0.3".
            return weight.Select(w => new XElement("Weight", 
                    new XAttribute("Language", w.Key),
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}", Math.Floor(w.Value.Value * 10) / 10)));
        }

    }

}
