/*
 * Defines an attribute that carries a column name plus ignore and read-only flags, exposed through
 * read-only properties.
 */
using System;

namespace DS
{
    class ColumnAttribute : Attribute
    {
        private string _name;
        private bool _ignore;
        private bool _readOnly;

        public ColumnAttribute(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Chains to the name-only constructor. A call that passes only a name binds to that
        /// constructor, so both flags stay false.
        /// </summary>
        public ColumnAttribute(string name, bool ignore = false, bool readOnly = false)
             : this(name)
        {
            _ignore = ignore;
            _readOnly = readOnly;
        }
        public string Name
        {
            get { return _name; }
        }
        public bool Ignore
        {
            get { return _ignore; }
        }
        public bool ReadOnly
        {
            get { return _readOnly; }
        }
    }
}
