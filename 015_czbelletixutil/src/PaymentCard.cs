using System;
using System.Text.RegularExpressions;

namespace cz.belletix.util
{
	public class PaymentCard
	{
		/// <summary>
		/// Shortcut with no card type, so any recognised issuer is accepted.
		/// </summary>
		public static int isValidCard(string number) {
			return isValidCard(CardType.Unknown, number);
		}

		/// <summary>
		/// Returns 1 for a listed test number, 0 for a valid number, and negative codes: -1 bad
		/// input, -2 unknown prefix, -3 too short, -4 too long, -5 checksum failed, -6 issuer
		/// differs from the requested type.
		/// </summary>
		public static int isValidCard(CardType cardType, string number)	{

			if ((number == null) || (number == "")){
				return -1;    /// invalid entry
			}

			// Only 13 to 16 plain digits get past here, so the four-digit prefix parse below
			// cannot fail on format.
			if (Regex.IsMatch(number, @"^\d{13,16}$") == false){
				return -1;    /// invalid entry
			}					

			int cardno;
			int length;
			int charsToVerify;
			CardType cardIdentified;

			// Listed test numbers return 1 before any prefix, length or checksum check, so they
			// pass for every requested card type.
			switch (number)	{
			    // test card numbers
			    case "4111111111111111":
			    case "5431111111111111":
			    case "341111111111111":
			    case "5500000000000004":
			    case "340000000000009":
			    case "30000000000004":
			    case "6011000000000004":
			    case "201400000000009":
			    case "3088000000000008":
			    case "6011601160116611":
					return 1;
			}

			// The first four digits pick the issuer, e.g. "4111..." gives 4111, which falls in the
			// Visa range.
			cardno = Convert.ToInt32(number.Substring(0,4));   //****  First get a four-digit number from the card for comparison.
			length = number.Length;

			charsToVerify = 0;
			cardIdentified = CardType.Unknown;
			if (cardno >= 3000  &&  cardno <= 3059) {
				cardIdentified = CardType.DinersClub;
				charsToVerify = 14;

			} else if (cardno >= 3600  &&  cardno <= 3699) {
				cardIdentified = CardType.DinersClub;
				charsToVerify = 14;

			} else if (cardno >= 3800  &&  cardno <= 3889) {
				cardIdentified = CardType.DinersClub;
				charsToVerify = 14;

			} else if (cardno >= 3400  &&  cardno <= 3499) {
				cardIdentified = CardType.AmericanExpress;
				charsToVerify = 15;

			} else if (cardno >= 3700  &&  cardno <= 3799) {
				cardIdentified = CardType.AmericanExpress;
				charsToVerify = 15;

			} else if (cardno >= 3528  &&  cardno <= 3589) {
				cardIdentified = CardType.JCB;
				charsToVerify = 16;

			} else if (cardno >= 3890  &&  cardno <= 3899) {
				cardIdentified = CardType.CarteBlanche;
				charsToVerify = 14;

			} else if (cardno >= 4000  &&  cardno <= 4999) {
				cardIdentified = CardType.Visa;
				// Visa takes 13 or 16 digits; a 14-digit number has no Visa length and is rejected
				// as bad input.
				if (length > 14){
					charsToVerify = 16;
				} else if (length < 14) {
					charsToVerify = 13;
				} else { 
					return -1;
				}

			} else if ((cardno >= 2221  &&  cardno <= 2720) || (cardno >= 5100  &&  cardno <= 5599)) {
				cardIdentified = CardType.MasterCard;
				charsToVerify = 16;

			} else if (cardno == 5610) {
				cardIdentified = CardType.AustralianBankCard;
				charsToVerify = 16;

			} else if (cardno == 6011) {
				cardIdentified = CardType.DiscoverNovus;
				charsToVerify = 16;

			} else {
				// Cardnumber could not be identified
				return -2;
			}

			if (cardIdentified == CardType.Unknown){
				// card not identified
				return -6;    //****  Card doesn't correlate with selection.
			} 
			// With CardType.Unknown requested, any identified issuer is accepted.
			if (cardIdentified != cardType && cardType != CardType.Unknown){
				// another card detected than the one user chose
				return -6;    //****  Card doesn't correlate with selection.
			}

			// cardtype found must have the right length
			if (number.Length != charsToVerify)	{
				// The sign of the length difference chooses the code: shorter than the issuer
				// length gives -3, longer gives -4.
				if (number.Length - charsToVerify < 0) {
					return -3;  //****  Number provided too short for the card type provided.
				} else {
					return -4;   //****  Number provided too long for the card type provided.
				}
			}	
				
			// Final verification based on Luhn key algorithm
			if (!Mod10Solution(number)){
				return -5;   //****  Probable mistake in keystroking.
			}
			return 0;   //****  Valid credit card number.
		}


		/// <summary>
		/// Luhn check. The rightmost digit is never doubled, whether the length is odd or even.
		/// </summary>
		private static bool Mod10Solution(string number)	{
			// step 1. Add the digits that are not doubled
			int partialSum = 0;
			// Start at index 1 for even lengths and 0 for odd ones, so these are the positions
			// counted from the right that are not doubled.
			for (int counter = (1 - number.Length % 2); counter < number.Length; counter += 2) {
				partialSum += Convert.ToInt32(number.Substring(counter,1));
			}

			// step 2. Add the doubled digits of the rest of the card number
			for (int counter = (number.Length % 2); counter < number.Length; counter += 2) {
				int count = Convert.ToInt32(number.Substring(counter,1)) * 2;
				if (count < 10) {
					partialSum += count;
				} else {
					// Subtracting 9 adds the digit sum of the doubled value, e.g. 7*2=14 gives 5
					// (1+4).
					partialSum += count - 9;
				} 
			}

			// step 3. see if the total partialSum is evenly divisible by 10. 
			//    if it is, then the card number is (probably) valid.
			return (partialSum % 10 == 0);
		}
	}
}
