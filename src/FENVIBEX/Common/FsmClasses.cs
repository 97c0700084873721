/*
 * Holds serializable snapshots of a state machine: a name, the active state by name and by index,
 * and three arrays of named bool, int and string values, where each entry type adds a Value to a
 * base that carries only the name. The Update methods write a value into matching entries of one
 * array without changing its shape. Copy pulls another snapshot into this one in place, reusing
 * existing entry objects, so later holders of this instance or its entries see the new values.
 */
using System;

namespace FENVIBEX.Common
{
    /// <summary>
    #region SavedFsm
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    /// SavedFsm
    ////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class SavedFsm
    {
        public string Name;
        public string ActiveStateName;
        public int ActiveStateIndex;
        /// <summary>
        /// The array and its entries may be null; the Update methods skip both.
        /// </summary>
        public SavedFsmBool[] BoolVars;
        public SavedFsmInt[] IntVars;
        public SavedFsmString[] StringVars;

        /// <summary>
        /// Does nothing when BoolVars is null or no entry's Name matches, so it never adds an
        /// entry.
        /// </summary>
        public void UpdateBool(string name, bool value)
        {
            if (this.BoolVars != null)
            {
                for (int i = 0; i < this.BoolVars.Length; i++)
                {
                    // String == is ordinal and null-aware, so a null name updates entries whose
                    // Name is null; there is no break, so every duplicate name gets the value.
                    if (this.BoolVars[i] != null && this.BoolVars[i].Name == name)
                    {
                        this.BoolVars[i].Value = value;
                    }
                }
            }
        }
        /// <summary>
        /// Same matching rules as UpdateBool, applied to IntVars.
        /// </summary>
        public void UpdateInt(string name, int value)
        {
            if (this.IntVars != null)
            {
                for (int i = 0; i < this.IntVars.Length; i++)
                {
                    if (this.IntVars[i] != null && this.IntVars[i].Name == name)
                    {
                        this.IntVars[i].Value = value;
                    }
                }
            }
        }
        /// <summary>
        /// Same matching rules as UpdateBool; a null value is stored as is.
        /// </summary>
        public void UpdateString(string name, string value)
        {
            if (this.StringVars != null)
            {
                for (int i = 0; i < this.StringVars.Length; i++)
                {
                    if (this.StringVars[i] != null && this.StringVars[i].Name == name)
                    {
                        this.StringVars[i].Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Existing arrays are reused, and grown to the other's length when they are shorter than
        /// the other's.
        /// </summary>
        public void Copy(SavedFsm other)
        {
            // A null other leaves this snapshot unchanged.
            if (other != null)
            {
                this.Name = other.Name;
                this.ActiveStateName = other.ActiveStateName;
                this.ActiveStateIndex = other.ActiveStateIndex;

                // A null array in other leaves this one as it was rather than clearing it.
                if (other.BoolVars != null)
                {
                    // The array only grows: if this has 5 entries and other has 3, entries 3 and 4
                    // keep their old values. When this array is null, Array.Resize makes a new one
                    // whose entries are all null.
                    if (this.BoolVars == null || this.BoolVars.Length < other.BoolVars.Length)
                    {
                        Array.Resize(ref this.BoolVars, other.BoolVars.Length);
                    }

                    for (int i = 0; i < other.BoolVars.Length; i++)
                    {
                        // Entries are paired by position, not by name: an existing entry keeps its
                        // own Name and takes only other's Value. If this[0] is named "a" and
                        // other[0] is "b", this[0] stays "a" with b's value.
                        if (this.BoolVars[i] == null)
                        {
                            // Entries of other must be non-null here, since their Name and Value
                            // are read directly.
                            this.BoolVars[i] = new SavedFsmBool(other.BoolVars[i].Name, other.BoolVars[i].Value);
                        }
                        else
                        {
                            this.BoolVars[i].Value = other.BoolVars[i].Value;
                        }
                    }
                }


                // Same grow-and-copy rules as the bool array.
                if (other.IntVars != null)
                {
                    if (this.IntVars == null || this.IntVars.Length < other.IntVars.Length)
                    {
                        Array.Resize(ref this.IntVars, other.IntVars.Length);
                    }

                    for (int i = 0; i < other.IntVars.Length; i++)
                    {
                        if (this.IntVars[i] == null)
                        {
                            this.IntVars[i] = new SavedFsmInt(other.IntVars[i].Name, other.IntVars[i].Value);
                        }
                        else
                        {
                            this.IntVars[i].Value = other.IntVars[i].Value;
                        }
                    }
                }


                // Same grow-and-copy rules as the bool array; string values are shared references,
                // which is harmless since strings are immutable.
                if (other.StringVars != null)
                {
                    if (this.StringVars == null || this.StringVars.Length < other.StringVars.Length)
                    {
                        Array.Resize(ref this.StringVars, other.StringVars.Length);
                    }

                    for (int i = 0; i < other.StringVars.Length; i++)
                    {
                        if (this.StringVars[i] == null)
                        {
                            this.StringVars[i] = new SavedFsmString(other.StringVars[i].Name, other.StringVars[i].Value);
                        }
                        else
                        {
                            this.StringVars[i].Value = other.StringVars[i].Value;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    #endregion SavedFsm
    /// </summary>

    /// <summary>
    #region SavedVariable
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    /// SavedVariable
    ////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class SavedVariable
    {
        public string Name;
        /// <summary>
        /// Leaves Name null, so such an entry only matches an Update call whose name is also null.
        /// </summary>
        public SavedVariable() { this.Name = null; }
        public SavedVariable(string name)
        {
            this.Name = name;
        }
    }
    /// <summary>
    #endregion SavedVariable
    /// </summary>

    /// <summary>
    #region SavedFsmInt
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    /// SavedFsmInt
    ////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class SavedFsmInt : SavedVariable
    {
        public int Value;
        /// <summary>
        /// Chains to the full constructor with a null name and 0.
        /// </summary>
        public SavedFsmInt() : this(null, default(int)) { }
        public SavedFsmInt(string name, int value) : base(name)
        {
            this.Value = value;
        }
    }
    /// <summary>
    #endregion SavedFsmInt
    /// </summary>

    /// <summary>
    #region SavedFsmBool
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    /// SavedFsmBool
    ////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class SavedFsmBool : SavedVariable
    {
        public bool Value;
        /// <summary>
        /// Chains to the full constructor with a null name and false.
        /// </summary>
        public SavedFsmBool() : this(null, default(bool)) { }
        public SavedFsmBool(string name, bool value) : base(name)
        {
            this.Value = value;
        }
    }
    /// <summary>
    #endregion SavedFsmBool
    /// </summary>

    /// <summary>
    #region SavedFsmString
    /// </summary>
    ////////////////////////////////////////////////////////////////////////////////
    /// SavedFsmString
    ////////////////////////////////////////////////////////////////////////////////
    [Serializable]
    public class SavedFsmString : SavedVariable
    {
        public string Value;
        /// <summary>
        /// Chains to the full constructor with a null name and a null value.
        /// </summary>
        public SavedFsmString() : this(null, null) { }
        public SavedFsmString(string name, string value) : base(name)
        {
            this.Value = value;
        }
    }
    /// <summary>
    #endregion SavedFsmString
    /// </summary>
}
