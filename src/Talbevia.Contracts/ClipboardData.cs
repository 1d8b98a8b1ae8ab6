using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Base type for clipboard payloads, so other kinds can derive from it.
    /// </summary>
    [Serializable]
    public class ClipboardData
    {
    }

    [Serializable]
    public class ClipboardTextData : ClipboardData
    {
        public ClipboardTextData()
        {
        }

        /// <summary>
        /// A null text is stored as empty, so Text is never null through this constructor.
        /// </summary>
        public ClipboardTextData(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; set; }
    }
}
