using System;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Card request sent by a client as JSON to a lock server and handed on to the lock system.
    /// </summary>
    public class LockRequest
    {
        /// <summary>
        /// Operation code, e.g. CN (new card), CC (copy), CNM/CCM (mobile key)
        /// </summary>
        public string Operation { get; set; }

        public string RoomCode { get; set; }

        public int Count { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public string CoderID { get; set; }

        public string Email { get; set; }

        public string Description { get; set; }

        public string TelephoneNumber { get; set; }

        public string CustomData { get; set; }

        /// <summary>
        /// Bit mask of the zones
        /// </summary>
        public int Zones { get; set; }
    }
}
