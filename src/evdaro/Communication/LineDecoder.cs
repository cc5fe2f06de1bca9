using System;
using System.Collections.Generic;

namespace evdaro.Communication
{
    /// <summary>
    /// How a stream is cut into messages: None = text lines (the default).
    /// </summary>
    public enum StreamSerializationModes { None, Binary, Json, String }

    /// <summary>
    /// Cuts received bytes into lines at the settings' line end bytes, strips the line begin bytes
    /// and decodes with the settings' encoding. A partial line is kept for the next call.
    /// </summary>
    public class LineDecoder
    {
        private CommunicationSettings settings;
        private List<byte> buffer = new List<byte>();

        public LineDecoder(CommunicationSettings settings)
        {
            this.settings = settings;
        }

        public IEnumerable<LineReceivedEventArgs> GetLines(byte[] bytes, int length)
        {
            List<LineReceivedEventArgs> lines = new List<LineReceivedEventArgs>();
            byte[] end = settings.lineByteEnds;

            for (int i = 0; i < length; i++)
            {
                buffer.Add(bytes[i]);

                // With no line end configured, nothing is cut here. Each whole packet becomes one
                // line after the loop.
                if (end.Length == 0 || !EndsWith(buffer, end, buffer.Count))
                    continue;

                // Drops the line end bytes. For example, line end {13,10} and buffer "AB\r\n" give
                // "AB".
                byte[] line = buffer.GetRange(0, buffer.Count - end.Length).ToArray();
                buffer.Clear();
                lines.Add(GetLine(line));
            }

            // without a line end every packet is a line
            if (end.Length == 0 && buffer.Count > 0)
            {
                lines.Add(GetLine(buffer.ToArray()));
                buffer.Clear();
            }

            return lines;
        }

        private LineReceivedEventArgs GetLine(byte[] line)
        {
            byte[] begin = settings.lineByteBegins;

            // the line starts after its begin bytes; what came before them is dropped
            for (int i = begin.Length; begin.Length > 0 && i <= line.Length; i++)
            {
                // The first match wins. With begin "S" and line "xSaS", the line becomes "aS". A
                // line without the begin bytes is kept whole.
                if (EndsWith(line, begin, i))
                {
                    byte[] rest = new byte[line.Length - i];
                    Array.Copy(line, i, rest, 0, rest.Length);
                    line = rest;
                    break;
                }
            }

            return new LineReceivedEventArgs { Bytes = line, Line = settings.encodingParsed.GetString(line) };
        }

        /// <summary>
        /// True when the first count items of data end with end. An empty end always matches.
        /// Passing count lets a prefix be tested without copying.
        /// </summary>
        internal static bool EndsWith(IList<byte> data, byte[] end, int count)
        {
            if (count < end.Length)
                return false;

            for (int i = 0; i < end.Length; i++)
                if (data[count - end.Length + i] != end[i])
                    return false;

            return true;
        }
    }
}
