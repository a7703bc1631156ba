using System;

namespace cz.ZentaVia.Components.PassportHIDReader
{
    /// <summary>
    /// Holder details built by one parser. A parser fills only the fields its layout holds; date
    /// fields it leaves unset stay DateTime.MinValue.
    /// </summary>
    public class SubjectInformations
    {
        /// <summary>
        /// Typ dokumentu
        /// </summary>
        public eDocumentType DocumentType { get; set; }

        /// <summary>
        /// Podtyp dokumentu
        /// </summary>
        public string DocumentSubType { get; set; }

        /// <summary>
        /// Příjmení
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Jméno
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// IdCislo/PasportniCislo
        /// </summary>
        public string IDNumber { get; set; }

        /// <summary>
        /// Kodova stat provadejici vydani
        /// </summary>
        public string PublishingStateCode { get; set; }

        /// <summary>
        /// Kodova stat narodnosti
        /// </summary>
        public string NationalityCode { get; set; }

        /// <summary>
        /// Datum narozeni
        /// </summary>
        public DateTime BirthDate { get; set; }

        /// <summary>
        /// Pohlavi
        /// </summary>
        public string Sex { get; set; }

        /// <summary>
        /// Platnost do
        /// </summary>
        public DateTime Validity { get; set; }

        /// <summary>
        /// Datum vydání
        /// </summary>
        public DateTime DateOfIssue { get; set; }

        /// <summary>
        /// Doplnitkovy udaj
        /// </summary>
        public string OptionalText { get; set; }
    }
}
