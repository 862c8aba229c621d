namespace Talbevia.Reports.ViewModel
{
    /// <summary>
    /// One field of an inquiry in the key fields dialog. IsKey tells whether the inquiry itself
    /// declares the field as a key.
    /// </summary>
    public class KeyFieldsItemViewModel
    {
        public string Name { get; }

        public bool IsKey { get; }

        public KeyFieldsItemViewModel(string name, bool isKey)
        {
            Name = name;
            IsKey = isKey;
        }
    }
}
