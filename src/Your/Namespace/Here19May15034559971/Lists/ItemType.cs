namespace Your.Namespace.Here19May15034559971.Lists
{
    /// <summary>
    /// The kind of a file browser entry; its value indexes DirectoryParams.PreviewIcons.
    /// </summary>
    public enum ItemType
    {
        BACK,
        DIR,
        FILE
    }
}
