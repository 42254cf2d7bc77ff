/*
 * Describes one entity found in text: its model type id, its start and length, and its values.
 */
using System.Collections.Generic;

namespace Recognition.Interfaces
{
    public class EntityInfo
    {
        public EntityInfo()
        {
        }

        public long ModelTypeId { get; set; }

        public long StartIndex { get; set; }

        public long Length { get; set; }

        /// <summary>
        /// Starts as an empty list and never null; outside code can add to it but cannot replace
        /// it.
        /// </summary>
        public List<string> Values { get; private set; } = [];
    }
}
