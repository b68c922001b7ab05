using Microsoft.Office.Interop.SmartTag;

namespace Microsoft.Samples.Office.RecognizeTester
{
    /// <summary>
    /// A pass type for the combo box: the IF_TYPE and the text that it shows.
    /// </summary>
    public class IFTypeAdapter
    {
        private IF_TYPE _type;
        private string _text;

        public IFTypeAdapter(IF_TYPE type, string text)
        {
            _type = type;
            _text = text;
        }

        /// <summary>
        /// This is the value handed to Recognize and Recognize2.
        /// </summary>
        public IF_TYPE Type
        {
            get { return _type; }
        }

        /// <summary>
        /// The combo box shows an item through ToString, so this text is what the user sees.
        /// </summary>
        public override string ToString()
        {
            return _text;
        }
    }
}
