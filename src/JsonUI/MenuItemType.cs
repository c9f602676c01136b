namespace JsonUI
{
    /// <summary>
    /// Kind of item in a server-built menu.
    /// </summary>
    public enum MenuItemType
    {
        Button,
        MUltiSelect,
        SingleSelect
    }
}
