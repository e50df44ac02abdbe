namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// The type a field's file value is read as and written from. Auto keeps the value as the file holds it.
    /// </summary>
    public enum FieldTypeKind
    {
        Auto,
        Bool,
        Char,
        Byte,
        Int16,
        Int32,
        Int64,
        Single,
        Double,
        Decimal,
        DateTime,
        Date,
        Time,
        Guid,
        // The file data designer's (043) kinds: text kept as it is, money, a plain number, a file's
        // content (Base64 text), a kind not known.
        String,
        Currency,
        Number,
        File,
        Unknown
    }
}
