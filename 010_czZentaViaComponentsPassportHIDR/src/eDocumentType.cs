namespace cz.ZentaVia.Components.PassportHIDReader
{
    /// <summary>
    /// Member order fixes the underlying integer values, so appending is the non-breaking change.
    /// </summary>
    public enum eDocumentType
    {
        ID,
        Passport,
        Visum,
        PaymentCard,
        Other,
        DrivingLicense
    }
}
