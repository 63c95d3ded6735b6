/*
 * Picks a history reader by peeking at a file's first four bytes: a match with the fixed signature
 * gives HistoryReaderV1, and anything else gives HistoryReaderV2.
 */
using System;
using System.Linq;
using System.IO;
using com.garvilin.Common.IO;

namespace com.garvilin.WeatherTyping.model.history
{
    public class HistoryReaderFactory
    {
        public IHistoryReader CreateHistoryReader(com.garvilin.Common.IO.File file)
        {
            using (Stream stream = file.GetInputStream())
            {
                byte[] header = new byte[4];

                // The stream is disposed on return, and the readers get no stream, so the chosen
                // reader cannot continue from here.
                stream.Read(header, 0, 4);

                if (header.SequenceEqual( new byte [] { 213, 194, 80, 40 } ))
                {
                    return new HistoryReaderV1();
                }
                else
                {
                    return new HistoryReaderV2();
                }
            }
        }

    }
}
