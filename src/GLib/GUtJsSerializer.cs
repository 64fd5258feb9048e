namespace GLib
{
    /// <summary>
    /// Two-way JSON serializer that the web messages share: a message's Serialize method calls
    /// Serialize(key, ref field) for each field, and the same code writes the request
    /// (GUtJsSerializeWrite, WriteMode true) or reads the reply (GUtJsSerializeRead, WriteMode false).
    /// </summary>
    public abstract class GUtJsSerializer
    {
        protected JSONObject m_JasonData;

        /// <summary>
        /// True when fields are written into JasonData, false when they are read from it.
        /// </summary>
        public abstract bool WriteMode { get; }

        /// <summary>
        /// The JSON object being written or read.
        /// </summary>
        public JSONObject JasonData
        {
            get { return m_JasonData; }
            set { m_JasonData = value; }
        }

        /// <summary>
        /// Writes the value under key, or reads the key into value. Returns false when reading and
        /// the key is absent, null or of another kind; value is then left as it was.
        /// </summary>
        public abstract bool Serialize(string key, ref int value);
        public abstract bool Serialize(string key, ref long value);
        public abstract bool Serialize(string key, ref float value);
        public abstract bool Serialize(string key, ref bool value);
        public abstract bool Serialize(string key, ref string value);
        public abstract bool Serialize(string key, ref JSONObject value);
    }
}
