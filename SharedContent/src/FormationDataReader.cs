/*
 * FormationDataReader rebuilds a FormationData from compiled content by reading a list of ShipType
 * values, a list of ints and one int, in that order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SharedContent
{
    /// <summary>
    /// type reader for Formation Data Data class
    /// </summary>
    public class FormationDataReader : ContentTypeReader<FormationData>
    {
        /// <summary>
        /// existingInstance is ignored and a new object is always returned; the three reads must
        /// stay in the order the content was written, or later fields read the wrong bytes.
        /// </summary>
        protected override FormationData Read(ContentReader input,
                                 FormationData existingInstance)
        {
            FormationData toRet = new FormationData();

            toRet.ShipTypes = input.ReadObject<System.Collections.Generic.List<ShipType>>();
            toRet.NumberOfEachShipType = input.ReadObject<System.Collections.Generic.List<int>>();
            toRet.FormationValue = input.ReadInt32();

            return toRet;
        }
    }

    /// <summary>
    /// not a type reader, a serialized data class
    /// </summary>
    public class FormationData
    {
        public System.Collections.Generic.List<ShipType> ShipTypes { get; set; }
        public System.Collections.Generic.List<int> NumberOfEachShipType { get; set; }
        public int FormationValue { get; set; }
    }
}
