using System;

namespace cz.belletix.db {
    /// <summary>
    /// helper wrapping transaction opening and intended to be used within using clause
    /// which ensures rollback on exception. Commit() commits the transaction; if the
    /// transaction was already open before, this object does nothing.
    /// </summary>
    public class LibDBTransaction : ILibDBTransaction, IDisposable {
        private LibDB _db;
        private bool _issuer;

        /// <param name="db">RDBMS connection object</param>
        /// <param name="deadlockPriority">transaction priority in case of deadlock resolution,
        /// operation with lower value is at deadlock being terminated first</param>
        public LibDBTransaction(LibDB db, eTransDeadlockPriority deadlockPriority = eTransDeadlockPriority.High) {
            // The argument name is not passed, so the exception carries no ParamName.
            _db = db ?? throw new ArgumentNullException();

            // Only the instance that began the transaction may commit it or roll it back. A nested
            // wrapper leaves those decisions to the outer one.
            _issuer = !db.transIsOpen();
            if (_issuer) {
                db.transBegin(deadlockPriority);
            }
        }

        public void Dispose() {
            if (!_issuer) {
                return;
            }

            // After Commit the transaction should no longer be open, so Dispose rolls back only
            // when Commit was never reached.
            if (_db.transIsOpen()) {
                _db.transRollback();
            }
        }

        public void Commit() {
            // For a nested wrapper this does nothing, and the outer issuer's Commit decides the
            // outcome.
            if (_issuer) {
                _db.transCommit();
            }
        }
    }
}
