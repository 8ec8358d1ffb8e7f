/*
 * Scans a transport stream file in one pass, packet by packet, resynchronising on the 0x47 sync
 * byte and counting packets per PID. It reads the first PAT to get the program list and PMT PIDs,
 * then the first PMT of each listed program to get its elementary streams. From these it builds
 * the rows that LayerSelection shows: each program followed by its streams, then every remaining
 * PID in ascending order.
 */
using System.Collections.Generic;
using System.IO;
using TmmControls;

namespace TsUtils
{
    /// <summary>
    /// Reads a TS file's 188-byte packets: counts the packets of each PID and reads the services
    /// and their components from the PAT and the PMTs that it names (sections in one packet).
    /// </summary>
    public static class TsFileScan
    {
        private const int PacketSize = 188;

        /// <summary>
        /// A row per service with its components under it, then every other PID found. A PID's
        /// rate is its share of the packets times the TS rate.
        /// </summary>
        public static List<LayerSelInfo> Scan(string fileName, int tsRate)
        {
            SortedDictionary<int, long> counts = new SortedDictionary<int, long>();
            List<int> programs = new List<int>();
            // Maps each PMT PID to the program number that the PAT gave it.
            Dictionary<int, int> pmtPids = new Dictionary<int, int>();
            // For each program, one pair of PID and stream type per elementary stream, in PMT
            // order.
            Dictionary<int, List<int[]>> components = new Dictionary<int, List<int[]>>();
            long total = 0;
            byte[] packet = new byte[PacketSize];

            using (FileStream stream = File.OpenRead(fileName))
            {
                while (Read(stream, packet))
                {
                    if (packet[0] != 0x47)
                    {
                        // Out of sync: look again one byte further on.
                        stream.Position -= PacketSize - 1;
                        continue;
                    }
                    // The 13-bit PID spans the low 5 bits of byte 1 and all of byte 2; bytes 0x41
                    // and 0x00 give 0x100, which is PID 256.
                    int pid = ((packet[1] & 0x1F) << 8) | packet[2];
                    long count;
                    counts.TryGetValue(pid, out count);
                    counts[pid] = count + 1;
                    total++;

                    int pos = SectionStart(packet);
                    if (pos < 0)
                        continue;
                    int tableId = packet[pos];
                    // section_length counts the bytes after its own 3-byte header, including the
                    // 4-byte CRC. So end is where the CRC starts, capped at the packet end; with
                    // pos 5 and a length of 13, end is 17.
                    int end = System.Math.Min(PacketSize, pos + 3 + (((packet[pos + 1] & 0x0F) << 8) | packet[pos + 2]) - 4);
                    // Only the first PAT is read; any later PAT is ignored.
                    if (pid == 0 && tableId == 0 && programs.Count == 0)
                    {
                        // Entries start 8 bytes into the section and take 4 bytes each: a program
                        // number, then a 13-bit PID. Program 0 carries the network PID and is
                        // skipped.
                        for (int i = pos + 8; i + 4 <= end; i += 4)
                        {
                            int program = (packet[i] << 8) | packet[i + 1];
                            if (program == 0)
                                continue;
                            programs.Add(program);
                            pmtPids[((packet[i + 2] & 0x1F) << 8) | packet[i + 3]] = program;
                        }
                    }
                    else if (tableId == 2 && pmtPids.ContainsKey(pid) && pos + 12 <= end)
                    {
                        int program = (packet[pos + 3] << 8) | packet[pos + 4];
                        // A PMT is used only for a program listed in the PAT, and only the first
                        // one seen for that program.
                        if (!programs.Contains(program) || components.ContainsKey(program))
                            continue;
                        List<int[]> streams = new List<int[]>();
                        int esInfoLength;
                        // Streams follow the program descriptors. Each entry is 5 bytes plus its
                        // own descriptor length, and the loop stops once an entry's 5 bytes would
                        // pass end.
                        for (int i = pos + 12 + (((packet[pos + 10] & 0x0F) << 8) | packet[pos + 11]); i + 5 <= end; i += 5 + esInfoLength)
                        {
                            streams.Add(new int[] { ((packet[i + 1] & 0x1F) << 8) | packet[i + 2], packet[i] });
                            esInfoLength = ((packet[i + 3] & 0x0F) << 8) | packet[i + 4];
                        }
                        components[program] = streams;
                    }
                }
            }

            List<LayerSelInfo> rows = new List<LayerSelInfo>();
            List<int> listed = new List<int>();
            foreach (int program in programs)
            {
                LayerSelInfo service = new LayerSelInfo();
                service.Pid = -1;
                service.IsSvc = true;
                service.SvcCompName = "Service " + program;
                rows.Add(service);
                List<int[]> streams;
                // A program whose PMT was never read gets only its service row.
                if (!components.TryGetValue(program, out streams))
                    continue;
                foreach (int[] stream in streams)
                {
                    rows.Add(Row(stream[0], StreamTypeName(stream[1]), counts, total, tsRate));
                    rows[rows.Count - 1].IsSvcComp = true;
                    listed.Add(stream[0]);
                }
            }
            foreach (int pid in counts.Keys)
            {
                if (listed.Contains(pid))
                    continue;
                // PID 0 is named PAT and PMT PIDs are named PMT; any other PID except 0x1FFF is
                // listed with an empty name.
                string name = pid == 0 ? "PAT" : pmtPids.ContainsKey(pid) ? "PMT" : pid == 0x1FFF ? "Null packets" : "";
                rows.Add(Row(pid, name, counts, total, tsRate));
            }
            return rows;
        }

        private static LayerSelInfo Row(int pid, string name, SortedDictionary<int, long> counts, long total, int tsRate)
        {
            long count;
            counts.TryGetValue(pid, out count);
            LayerSelInfo row = new LayerSelInfo();
            row.Pid = pid;
            row.SvcCompName = name;
            // The multiplication is done in long. For example, 1,000 of 10,000 packets at
            // 20,000,000 bps gives 2,000,000, truncated toward zero; a component PID with no
            // packets gets 0.
            row.Rate = total > 0 ? (int)(count * tsRate / total) : 0;
            return row;
        }

        private static string StreamTypeName(int streamType)
        {
            switch (streamType)
            {
                case 0x01: return "MPEG-1 video";
                case 0x02: return "MPEG-2 video";
                case 0x03: return "MPEG-1 audio";
                case 0x04: return "MPEG-2 audio";
                case 0x06: return "Private data";
                case 0x0F: return "AAC audio";
                case 0x1B: return "H.264 video";
                case 0x24: return "H.265 video";
            }
            return "Stream type 0x" + streamType.ToString("X2");
        }

        /// <summary>
        /// Where the section starts in a packet that starts one, else -1.
        /// </summary>
        private static int SectionStart(byte[] packet)
        {
            // Returns -1 unless the payload unit start bit is set and the adaptation field control
            // shows a payload. With control value 3, the adaptation field and its length byte are
            // skipped; the pointer field and the bytes it counts are then skipped too. With no
            // adaptation field and a pointer of 0, the result is 5.
            int adaptation = (packet[3] >> 4) & 3;
            if ((packet[1] & 0x40) == 0 || (adaptation & 1) == 0)
                return -1;
            int pos = 4;
            if (adaptation == 3)
                pos += 1 + packet[4];
            if (pos >= PacketSize)
                return -1;
            pos += 1 + packet[pos];
            // At least the table id and section length bytes must lie inside the packet.
            return pos + 3 <= PacketSize ? pos : -1;
        }

        private static bool Read(Stream stream, byte[] packet)
        {
            // Stream.Read can return fewer bytes than asked for, so this loops; a trailing partial
            // packet returns false and is not counted.
            int done = 0;
            while (done < packet.Length)
            {
                int read = stream.Read(packet, done, packet.Length - done);
                if (read <= 0)
                    return false;
                done += read;
            }
            return true;
        }
    }
}
