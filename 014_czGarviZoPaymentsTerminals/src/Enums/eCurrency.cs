namespace cz.GarviZo.Payments.Terminals.Enums
{
  /// <summary>
  /// a.k.a. chip card transaction currency code
  /// </summary>
  public enum eCurrency
  {
   /// <summary>
   /// Def is 0 and is the value of an unset field.
   /// </summary>
   Def = 0,
   CZK = 1,
   EUR = 2,
   USD = 3,
   GPB = 4,
   RUB = 5,
   RON = 6,
   HUF = 7
  }
}
