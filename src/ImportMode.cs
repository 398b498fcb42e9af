/// <summary>
/// The layout FileImportService recognises in an import file's header: None when it is not
/// recognised, Full for the seven-column layout, Simple for the date, value and volume layout.
/// </summary>
internal enum ImportMode
{
    None = 0,
    Full = 1,
    Simple = 2,
}
