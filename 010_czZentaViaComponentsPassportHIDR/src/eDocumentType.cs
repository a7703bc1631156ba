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
        DrivingLicense,

        // Names of the Granus scanner answer (004) for the same documents: ID card, passport,
        // driving licence, anything else.
        OP = ID,
        CP = Passport,
        RP = DrivingLicense,
        Unknown = Other
    }
}
