/*
 * Protocol address of one power-source attribute, given as class, instance and attribute ids. Each
 * id is a single byte, so each ranges from 0 to 255.
 */
using System;

namespace DRAVEVIO.Robotics.AW.PowerSources.Arcitec
{
    /// <summary>
    /// This type holds information about attributes communicated with the power source. 
    /// </summary>
    public class PsAttributeAddress
    {
        /// <summary>
        /// The communication class id.
        /// </summary>
        /// <remarks>See Communication Class table in power source protocol reference manual.</remarks>
        public byte ClassId;
      
        /// <summary>
        /// The communication instance id.
        /// </summary>
        /// <remarks>See Communication Instance table in power source protocol reference manual.</remarks>
        public byte InstanceId;
                            
        /// <summary>
        /// The communication attribute id.
        /// </summary>
        /// <remarks>See Communication Attribute table in power source protocol reference manual.</remarks>
        public byte AttributeId;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="classId">Class id.</param>
        /// <param name="instanceId">Instance id.</param>
        /// <param name="attributeId">Attribute id.</param>
        public PsAttributeAddress(byte classId, byte instanceId, byte attributeId)
        {
            // The fields are assigned in argument order, class, instance, then attribute; swapping
            // arguments would address a different attribute without any error.
            ClassId = classId;
            InstanceId = instanceId;
            AttributeId = attributeId;
        }
    }
}
