/*
 * Wraps a public, mutable list of Record objects that starts empty when constructed.
 */
using System.Collections.Generic;

namespace Storage
{
    internal class RecordBook
    {
        // Fields
        public List<Record> Records;

        // Methods
        public RecordBook()
        {
            this.Records = new List<Record>();
        }
    }
}
