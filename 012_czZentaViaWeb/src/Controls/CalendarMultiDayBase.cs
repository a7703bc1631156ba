namespace cz.ZentaVia.Web.Controls {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class CalendarMultiDayBase : CalendarBase {
        protected DateTime[] Parse(string value) {
            if (string.IsNullOrWhiteSpace(value)) return null;
            // A separator made only of whitespace would trim to empty and cannot split anything,
            // so it throws.
            string conj = ValueConjuction.Trim();
            if (conj.Length <= 0) throw new ArgumentException("Empty separator");

            var dates = new List<DateTime>();

            int idx = 0;
            while (idx < value.Length) {

                int nidx = value.IndexOf(conj, idx); // Vraci pozici nasledujici konjuknci (index nasledujiciho)
                // A separator at the current position is skipped, so a leading or repeated
                // separator yields no empty dates.
                if (nidx == idx) {
                    idx = idx + conj.Length;
                    continue;
                } // Takhle je to proto, ze pokud dam za konjunkci mezeru pro vic datumu, a ADR pak onu mezeru orizne, tak mam na zacatku konjunkci: ", 05.08.2017, 06.08.2017,..."
                if (nidx < 0) nidx = value.Length; // Vraci -1, pokud nenasel dalsi konjunkci, takze dalsi je konec retezce

                string date = value.Substring(idx, nidx - idx);
                // Whitespace between two separators is skipped rather than parsed.
                if (string.IsNullOrWhiteSpace(date)) { idx = nidx + conj.Length; continue; }

                DateTime d = ParseDate(date);
                // Unparseable parts are dropped silently instead of failing the whole input.
                if (d != DateTime.MinValue) {
                    if (d < DateMin) d = DateMin;
                    // A MinValue DateMax means no upper bound, so clamping is skipped.
                    if (d > DateMax) if (DateMax != DateTime.MinValue) d = DateMax;
                    dates.Add(d);
                }

                idx = nidx + conj.Length;
            }

            // Sorted before Distinct, so callers can take the first and last items as the range
            // ends.
            return dates.OrderBy(it => it).Distinct().ToArray();
        }      

        protected bool IsEmptyArray(DateTime[] a) { if (a == null || a.Length == 0) return true; return false; }

		protected bool CompareDates(DateTime[] a, DateTime[] b) {
			var aIsEmpty = IsEmptyArray(a); var bIsEmpty = IsEmptyArray(b);
			if (aIsEmpty && bIsEmpty) return true;
			if (aIsEmpty || bIsEmpty) return false;
			if (a.Length != b.Length) return false;
			// Set intersection; it is valid here because Parse output has no duplicates.
			return a.Intersect(b).Count() == a.Length;
		}
	}
}
