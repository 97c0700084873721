/*
 * A serializable log message stored as a localization key plus typed insert data and turned into
 * display text on demand. ResolveLocalization decodes each insert through the localization packet,
 * formats the results into the localized template, and caches the text in LocalizedValue.
 */
using System;
using UnityEngine;
using FENVIBEX.MoM;

namespace FENVIBEX.Common
{
    [Serializable]
    public class LogEntry
    {
        /// <summary>
        /// One buffer shared by every entry and reused on each resolve, which limits an entry to at
        /// most five inserts.
        /// </summary>
        [NonSerialized]
        static string[] s_localizedInserts = { "", "", "", "", "" };


        // Saved
        public int   Index;
        public string MessageKey;
        public int   MessageExtraData;
        public int[] InsertTypes;
        public int[] IntInsertData;
        public string[] StringInsertData;
        public int[] ExtraData;



        // Runtime (dynamically generated)
        [NonSerialized]
        public string LocalizedValue;


        public LogEntry() { }

        /// <summary>
        /// Allocates the four parallel insert arrays with one slot per insert. With a count of zero
        /// or less they stay null, and the entry resolves as a plain key.
        /// </summary>
        public LogEntry(int insertCount)
        {
            if( insertCount > 0 )
            {
                InsertTypes = new int[ insertCount ];
                IntInsertData = new int[ insertCount ];
                StringInsertData = new string[ insertCount ];
                ExtraData = new int[ insertCount ];
            }
        }


        #region Public Methods
        /// <summary>
        /// For example, two inserts fill slots 0 and 1 of the shared buffer, and a template
        /// containing {0} and {1} receives them. A malformed template, or one that references an
        /// index past the five buffer slots, throws FormatException, which is logged and answered
        /// with the raw MessageKey.
        /// </summary>
        public string ResolveLocalization()
        {
            if (InsertTypes == null || InsertTypes.Length == 0)
            {
                return Localization.Get(MessageKey);
            }

            int count = InsertTypes.Length;
            String localizedString = null;

            try
            {
                int index = 0;

                for (; index < count; index++)
                {
                    s_localizedInserts[ index ] = MoM_LocalizationPacket.DecompressInsert(InsertTypes[index], IntInsertData[index], StringInsertData[index], ExtraData[index]);
                }

                localizedString = string.Format( Localization.Get(MessageKey), s_localizedInserts);
            }
            catch (System.FormatException exception)
            {
                DebugBehaviour.LogException(exception);
                return MessageKey;
            }

            LocalizedValue = localizedString;
            return localizedString;
        }
        #endregion
    }
}
