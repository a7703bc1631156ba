using System.Drawing;

// ReSharper disable InconsistentNaming

namespace cz.ZentaVia.Components.Graphics
{
    /// <summary>
    /// Rozhrani, kterym se zbytek systemu dozvi o zmenach obrazku
    /// </summary>
    public interface IImageEventHandler
    {
        /// <summary>
        /// Obrazky byly ulozeny
        /// </summary>
        void OnImageSaved(int id0, sSavedImageData[] data);

        /// <summary>
        /// Obrazky byly smazany
        /// </summary>
        void OnImageDeleted(int id0, sDeletedImageData[] data);

        /// <summary>
        /// Nastaveni handleru
        /// </summary>
        void ApplySettings(string settings);
    }

    /// <summary>
    /// Datove typy a konstanty pouzitelne pro praci s vygenerovanymi obrazky
    /// </summary>
    public enum eImageFormat : byte
    {
        /// <summary>
        /// Ponecha originalni format tak, jak byl zadan jako vstup
        /// </summary>
        Original = 0,
        /// <summary>
        /// Each named format keeps a fixed byte value, so reordering or inserting members changes
        /// the meaning of any value already stored or passed as a byte.
        /// </summary>
        GIF = 1,
        PNG = 2,
        JPG = 3,

        /// <summary>
        /// count is not a format; it follows the last real member, so it equals the number of
        /// formats including Original and can bound loops or arrays indexed by format. Adding a
        /// format goes before it.
        /// </summary>
        count
    }

    /// <summary>
    /// Typ vysledneho obrazku, ktere funkce z Processing.DLL generuje a vraci
    /// </summary>
    public enum eImageType : byte
    {
        /// <summary>
        /// Nahledovy obrazek
        /// </summary>
        Thumbnail = 0,

        /// <summary>
        /// Detailni obrazek
        /// </summary>
        Detail,

        /// <summary>
        /// Original rozmeru (max 1280 px)
        /// </summary>
        FullSize,

        /// <summary>
        /// alternativni obrazek, ktery chodi CLearView po FullSize
        /// </summary>
        FullSize2
    }

    /// <summary>
    /// Mod resizovani image, ktery urcuje, jak ma vypadat vysledny obrazek
    /// </summary>
    public enum eResizeMode : byte
    {
        /// <summary>
        /// Bez zmeny, obrazek se jen ulozi do DB nezmeneny
        /// </summary>
        None = 0,

        /// <summary>
        /// Obrazek se zmensi a pomery sirka/vyska se zachovaji
        /// </summary>
        Shrink,

        /// <summary>
        /// Obrazek se zmensi a orizne, aby se sirka/vyska zmenila na zadane rozmery
        /// </summary>
        Crop,

        /// <summary>
        /// Obrazek se rozsiri/zmensi a pomery sirka/vyska se zachovaji
        /// </summary>
        ExpandShrink,

        /// <summary>
        /// Obrazek se rozsiri/zmensi a orizne, aby se sirka/vyska zmenila na zadane rozmery
        /// </summary>
        ExpandCrop
    }

    /// <summary>
    /// Informace o nove ulozenem obrazku.
    /// </summary>
    public struct sSavedImageData
    {
        /// <summary>
        /// ID ze sw_group
        /// </summary>
        public int idGroup;

        /// <summary>
        /// ID vlastnika obrazku (MetaType, ze ktereho je metaAtribute s tim obrazkem)
        /// </summary>
        public int metaTypeID;

        /// <summary>
        /// Typ obrazku
        /// </summary>
        public eImageType imgType;

        /// <summary>
        /// jmeno souboru
        /// </summary>
        public string localFileName;

        /// <summary>
        /// Cesta k souboru (bez jmena souboru)
        /// </summary>
        public string localDirectory;

        /// <summary>
        /// Relativni cesta (pouzitelna v img tagu)
        /// </summary>
        public string relativePath;

        /// <summary>
        /// UNIKATNI KOD
        /// Zpravidla nazev metaAtributu. Pokud nazev metaAtributu neobsahuje podtrzitko, tak
        /// by mohl byt pod tecou cislo k prvkum v ramci typu img. Kvuli spravne funkci 
        /// filesystemu musi byt kod vzdy unikatni v ramci jednoho idGroup.
        /// </summary>
        public string typeCode;

        /// <summary>
        /// Format noveho obrazku
        /// </summary>
        public eImageFormat format;

        /// <summary>
        /// Rozmery obrazku jsou jasne
        /// </summary>
        public Size dimensions;

        /// <summary>
        /// fileSize je v bytech
        /// </summary>
        public long fileSize;
    }

    /// <summary>
    /// Informace o smazanem obrazku.
    /// </summary>
    public struct sDeletedImageData
    {
        /// <summary>
        /// Unlike sSavedImageData this record carries no image type, format, size or relative path;
        /// a handler gets only where the file was and which group, owner and code it belonged to.
        /// </summary>
        public int idGroup;
        public int metaTypeID;
        public string localFileName;
        /// <summary>
        /// Directory only, without the file name, matching localDirectory of the saved record.
        /// </summary>
        public string localDirectory;
        /// <summary>
        /// Matches typeCode of the saved record, so within one idGroup it identifies which image
        /// was deleted.
        /// </summary>
        public string typeCode;
    }
}
