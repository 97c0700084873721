/*
 * Keeps a per-index log of game messages in two forms: localized text in memory, grouped in lists
 * keyed by index, and compact bracketed lines queued for a log file. AddMessage fills both at
 * once. FlushLogStream writes the queued lines through the stream that OpenLogStream opened, and
 * CloseLogStream empties both collections and releases the file. Load rebuilds the in-memory lists
 * by decompressing each line of a saved file and resolving its localization. Reload chains flush,
 * close, load and reopen-for-append, so later lines follow the existing ones. All state is static
 * and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    [System.Serializable]
    public class MasterMessageCache
    {
        /// <summary>
        /// Built once, when the class is first used, from the working directory; GetLogFilePath
        /// returns it unchanged.
        /// </summary>
        public static readonly string kFilePath = FENVIBEXTools.GetWorkingDirectory() + "/SavedGame/Log";

        /// <summary>
        /// Shared by CompressKey and CompressMessage. Each resets its length to zero before
        /// building, and ToString copies the result out before the next call reuses the builder.
        /// </summary>
        private static StringBuilder s_sb = new StringBuilder(512);
        /// <summary>
        /// Constructed to emit a byte order mark, but GetBytes never includes the preamble, so
        /// WriteToStream writes plain UTF-8 bytes with no mark.
        /// </summary>
        private static UTF8Encoding s_encoding = new UTF8Encoding(true);

        /// <summary>
        /// Localized messages keyed by index; null until the first AddMessage or a successful Load.
        /// GetMessages hands out these live lists, not copies.
        /// </summary>
        private static Dictionary<int, List<LogMessage>> s_allMessages = null;
        /// <summary>
        /// Compressed lines not yet written. It is created together with s_allMessages and emptied
        /// by FlushLogStream, CloseLogStream and Load.
        /// </summary>
        private static List<string> s_pendingMessages = null;

        private static IFormatter s_binaryFormatter = null;
        /// <summary>
        /// The single open log file; OpenLogStream opens a new one only while this is null.
        /// </summary>
        private static FileStream s_fs = null;
        /// <summary>
        /// Changed only through IsLogStreamOpen. OpenLogStream and CloseLogStream never touch it,
        /// so callers such as Reload keep it in step themselves.
        /// </summary>
        private static bool isLogStreamOpen = false;

        /// <summary>
        /// Initial capacity of each index's message list, so a list reallocates only after this
        /// many entries.
        /// </summary>
        private const int kDayMessageStartingCapacity = 128;

        #region Public Methods

        public static string GetLogFilePath()
        {
            return kFilePath;
        }

        public static bool IsLogStreamOpen
        {
            get { return isLogStreamOpen; }
            set { isLogStreamOpen = value; }
        }

        /// <summary>
        /// Records one message twice: its already-localized text goes into the index's list, and
        /// its compressed form is queued for the next FlushLogStream. The first call creates both
        /// collections, and a new index gets an empty list first.
        /// </summary>
        public static void AddMessage(MoM_LocalizationPacket messagePacket, int index, int extraInfo = 0)
        {
            if (s_allMessages == null)
            {
                InitializeMessageBuckets();
            }

            if (!s_allMessages.ContainsKey(index))
            {
                s_allMessages.Add(index, new List<LogMessage>(kDayMessageStartingCapacity));
            }

            List<LogMessage> dayMessages = s_allMessages[index];
            if (dayMessages != null)
            {
                dayMessages.Add(new LogMessage { Message = messagePacket.LocalizedValue, Data = extraInfo });
            }

            string message = CompressMessage(messagePacket, index, extraInfo);

            s_pendingMessages.Add(message);
        }

        /// <summary>
        /// Works like the packet overload, but looks up the text for a bare key and queues the
        /// shorter CompressKey line. For an empty key the compressed line is null; it is still
        /// queued, and WriteToStream later skips it.
        /// </summary>
        public static void AddMessage(string key, int index, int extraInfo = 0)
        {
            if (s_allMessages == null)
            {
                InitializeMessageBuckets();
            }

            if (!s_allMessages.ContainsKey(index))
            {
                s_allMessages.Add(index, new List<LogMessage>(kDayMessageStartingCapacity));
            }

            List<LogMessage> dayMessages = s_allMessages[index];
            if (dayMessages != null)
            {
                dayMessages.Add(new LogMessage { Message = Localization.Get(key), Data = extraInfo });
            }

            string message = CompressKey(key, index, extraInfo);

            s_pendingMessages.Add(message);
        }

        /// <summary>
        /// Creates the folder, then opens the file. Append keeps the existing contents, while
        /// FileMode.Create truncates them. FileShare.Read lets others read the file while it is
        /// open. If a stream is already open, it is kept and only an error is logged.
        /// </summary>
        public static void OpenLogStream(string filePath, bool append)
        {
            if (s_fs == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                if (append)
                {
                    s_fs = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                }
                else
                {
                    s_fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read);
                }
            }
            else
            {
                DebugBehaviour.LogError("Cannot open stream while another stream is currently open");
            }
        }

        /// <summary>
        /// Writes queued lines in the order they were added, then clears the queue even when no
        /// stream is open; in that case the lines are dropped without being written.
        /// </summary>
        public static void FlushLogStream()
        {
            // Write all pending messages
            if (s_pendingMessages != null)
            {
                for (int i = 0; i < s_pendingMessages.Count; ++i)
                {
                    WriteToStream(s_fs, s_pendingMessages[i]);
                }
                s_pendingMessages.Clear();
            }

            // Flush logs
            if (s_fs != null)
            {
                // Pushes buffered bytes to the operating system so readers of the file see every
                // line written above.
                s_fs.Flush();
            }
        }

        /// <summary>
        /// Empties both collections but leaves them allocated, so AddMessage does not recreate
        /// them. Disposes and nulls the stream so OpenLogStream can open another. Unflushed lines
        /// are discarded, which is why Reload flushes first.
        /// </summary>
        public static void CloseLogStream()
        {
            if (s_pendingMessages != null)
            {
                s_pendingMessages.Clear();
            }

            if (s_allMessages != null)
            {
                s_allMessages.Clear();
            }

            // Close all streams
            if (s_fs != null)
            {
                s_fs.Dispose();
                s_fs = null;
            }
        }

        /// <summary>
        /// Returns 0 both before any message exists and for an index that has no list.
        /// </summary>
        public static int GetMessageCount(int index)
        {
            if (s_allMessages == null)
            {
                return 0;
            }

            if (s_allMessages.ContainsKey(index))
            {
                return s_allMessages[index].Count;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the live list for the index, or null when there is none. The list keeps growing
        /// as messages are added and is emptied by Clear.
        /// </summary>
        public static List<LogMessage> GetMessages(int index)
        {
            if (s_allMessages == null)
            {
                return null;
            }

            if (s_allMessages.ContainsKey(index))
            {
                return s_allMessages[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Empties each list before removing it, so any list a caller still holds from GetMessages
        /// also becomes empty. The pending queue and the stream are left alone.
        /// </summary>
        public static void Clear()
        {
            if (s_allMessages != null)
            {
                foreach (List<LogMessage> dayMessages in s_allMessages.Values)
                {
                    if (dayMessages != null)
                    {
                        dayMessages.Clear();
                    }
                }

                s_allMessages.Clear();
            }
        }

        /// <summary>
        /// Replaces the in-memory lists with those read from the file; when the file does not
        /// exist, nothing changes. The pending queue is emptied so lines queued before the load are
        /// not written afterwards. It is created here if AddMessage has not run yet.
        /// </summary>
        public static void Load(string filePath)
        {
            Dictionary<int, List<LogMessage>> messages = ReadAllFromDisk(filePath);

            if (messages != null)
            {
                Clear();
                s_allMessages = messages;

                if (s_pendingMessages != null)
                {
                    s_pendingMessages.Clear();
                }
                else
                {
                    s_pendingMessages = new List<string>(64);
                }
            }
        }

        /// <summary>
        /// Order matters. Flushing first keeps the queued lines, and closing releases the file
        /// before Load reads it. Reopening with append then adds new lines after the ones just
        /// loaded.
        /// </summary>
        public static void Reload(string filePath)
        {
            FlushLogStream();
            CloseLogStream();
            IsLogStreamOpen = false;

            Load(filePath);
            OpenLogStream(filePath, true);
            IsLogStreamOpen = true;
        }

        /// <summary>
        /// [Format: index|extraInfo|key|0]\n
        /// </summary>
        public static string CompressKey(string messageKey, int index, int extraInfo = 0)
        {
            // Returns null for an empty key. For index 3, extraInfo 5 and key K the line is
            // [3|5|K|0] followed by a newline; the trailing 0 is the argument count
            // DecompressMessage expects.
            if (string.IsNullOrEmpty(messageKey))
            {
                return null;
            }

            s_sb.Length = 0;

            s_sb.AppendFormat("[{0}|{1}|{2}|0]\n", index, extraInfo, messageKey);

            return s_sb.ToString();
        }

        /// <summary>
        /// [Format: index|extraInfo|key|numArgs|args...]\n
        /// </summary>
        public static string CompressMessage(MoM_LocalizationPacket messagePacket, int index, int extraInfo = 0)
        {
            if (messagePacket == null)
            {
                return null;
            }

            s_sb.Length = 0;
            // The count written is the number of insert groups written below (null or unused inserts are skipped).
            int writtenArgCount = messagePacket.Inserts.Take(messagePacket.UniqueArgCount).Count(insert => insert != null && insert.IsUsed);
            // Example: index 2, extraInfo 0, key K and one used insert with filter 1, int data 4,
            // string x and extra data 0 give [2|0|K|1|1|4|x|0] plus a newline. No field may
            // contain '|' or ']', since DecompressMessage splits on them.
            s_sb.AppendFormat("[{0}|{1}|{2}|{3}", index, extraInfo, messagePacket.Key, writtenArgCount);

            if (messagePacket.UniqueArgCount > 0)
            {
                for (int i = 0; i < messagePacket.UniqueArgCount; ++i)
                {
                    if (messagePacket.Inserts[i] != null && messagePacket.Inserts[i].IsUsed)
                    {
                        s_sb.AppendFormat("|{0}|{1}|{2}|{3}", (int)messagePacket.Inserts[i].Filter, messagePacket.Inserts[i].CompressedIntData,
                            messagePacket.Inserts[i].CompressedStringData, messagePacket.Inserts[i].CompressedExtraData);
                    }
                }
            }

            s_sb.Append(']');
            s_sb.Append('\n');

            return s_sb.ToString();
        }

        /// <summary>
        /// Parses a line from CompressKey or CompressMessage, with or without its newline. Tokens
        /// are read left to right, and after each one the position moves past the token and its
        /// delimiter. A malformed line throws: int.Parse fails on a non-numeric field, and a
        /// missing delimiter runs GetToken past the end of the string.
        /// </summary>
        public static LogEntry DecompressMessage(string compressedMessage)
        {
            if (string.IsNullOrEmpty(compressedMessage))
            {
                return null;
            }

            // Find the first digit token (index)
            int currentPosition = 1;
            // Position 1 skips the opening '['. For [2|0|K|1|...] this reads 2, and the position
            // moves to 3.
            string currentToken = GetToken(compressedMessage, currentPosition, '|');
            int scenarioIndex = int.Parse(currentToken);
            currentPosition += (currentToken.Length + 1);

            // FIND the next token (extraInfo)
            string extraInfoToken = GetToken(compressedMessage, currentPosition, '|');
            currentPosition += (extraInfoToken.Length + 1);

            // Find the next string token (key)
            string messageKey = GetToken(compressedMessage, currentPosition, '|');
            currentPosition += (messageKey.Length + 1);

            // Find the last token (numArgs)
            currentToken = GetToken(compressedMessage, currentPosition, '|', ']');
            // With no inserts the count ends at ']', as in [3|5|K|0], so both delimiters are
            // accepted.
            int numArgs = int.Parse(currentToken);
            currentPosition += (currentToken.Length + 1);

            LogEntry entry = new LogEntry(numArgs);

            if (numArgs > 0)
            {
                for (int i = 0; i < numArgs; ++i)
                {
                    // Inserts contain 4 values each
                    currentToken = GetToken(compressedMessage, currentPosition, '|');
                    entry.InsertTypes[i] = int.Parse(currentToken);
                    currentPosition += (currentToken.Length + 1);

                    currentToken = GetToken(compressedMessage, currentPosition, '|');
                    entry.IntInsertData[i] = int.Parse(currentToken);
                    currentPosition += (currentToken.Length + 1);

                    entry.StringInsertData[i] = GetToken(compressedMessage, currentPosition, '|');
                    currentPosition += (entry.StringInsertData[i].Length + 1);

                    // An insert's fourth field ends at ']' for the last insert and at '|'
                    // otherwise.
                    currentToken = GetToken(compressedMessage, currentPosition, '|', ']');
                    entry.ExtraData[i] = int.Parse(currentToken);
                    currentPosition += (currentToken.Length + 1);
                }
            }

            entry.Index = scenarioIndex;
            entry.MessageKey = messageKey;
            entry.MessageExtraData = int.Parse(extraInfoToken);

            return entry;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns null when the file is missing, which Load treats as no change; otherwise it
        /// groups entries by index in file order. ReadLine drops the newline each line was written
        /// with.
        /// </summary>
        private static Dictionary<int, List<LogMessage>> ReadAllFromDisk(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            Dictionary<int, List<LogMessage>> messages = new Dictionary<int, List<LogMessage>>(32);
            LogEntry entryInfo = null;

            using (StreamReader reader = new StreamReader(filePath))
            {
                // Each line becomes one message; a blank line gives no entry and is skipped.
                while (reader.Peek() >= 0)
                {
                    string message = reader.ReadLine();
                    entryInfo = DecompressMessage(message);
                    if (entryInfo == null)
                    {
                        continue;
                    }
                    // Text is resolved as the file is read, so it follows the language active at
                    // load time, whereas AddMessage stores the text localized when the message was
                    // added.
                    string translatedMessage = entryInfo.ResolveLocalization();

                    if (!messages.ContainsKey(entryInfo.Index))
                    {
                        messages.Add(entryInfo.Index, new List<LogMessage>(kDayMessageStartingCapacity));
                    }

                    LogMessage packet = new LogMessage { Message = translatedMessage, Data = entryInfo.MessageExtraData };
                    messages[entryInfo.Index].Add(packet);
                }
            }

            return messages;
        }

        /// <summary>
        /// Returns the text from startIndex up to but not including the delimiter; it is empty when
        /// the delimiter sits at startIndex.
        /// </summary>
        private static string GetToken(string message, int startIndex, char delimiter)
        {
            int index = startIndex;
            while (message[index] != delimiter)
            {
                ++index;
            }

            return message.Substring(startIndex, (index - startIndex));
        }

        /// <summary>
        /// Stops at whichever of the two delimiters comes first.
        /// </summary>
        private static string GetToken(string message, int startIndex, char delimiter1, char delimiter2)
        {
            int index = startIndex;
            while (message[index] != delimiter1 && message[index] != delimiter2)
            {
                ++index;
            }

            return message.Substring(startIndex, (index - startIndex));
        }

        /// <summary>
        /// Creates both collections together. The pending queue is created only here or in Load, so
        /// AddMessage relies on this call.
        /// </summary>
        private static void InitializeMessageBuckets()
        {
            s_allMessages = new Dictionary<int, List<LogMessage>>(32);
            s_pendingMessages = new List<string>(64);
        }

        /// <summary>
        /// Skips a null stream and null or empty lines, so nothing is written when no stream is
        /// open.
        /// </summary>
        private static void WriteToStream(FileStream fs, string value)
        {
            if (fs != null && !string.IsNullOrEmpty(value))
            {
                byte[] valueBytes = s_encoding.GetBytes(value);
                fs.Write(valueBytes, 0, valueBytes.Length);
            }
        }
        #endregion
    }

}
