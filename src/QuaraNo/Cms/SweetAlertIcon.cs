namespace QuaraNo.Cms
{
    /// <summary>
    /// Icon of app.alertBox. Views write the name; the client lower-cases it and reads
    /// Information as info.
    /// </summary>
    public enum SweetAlertIcon
    {
        Success,
        Error,
        Warning,
        Info,
        Information,
    }
}
