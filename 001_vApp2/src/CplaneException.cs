/*
 * Exception type for C-plane failures that can carry an EnumCPlaneManagerResult code in its public
 * CplaneResult field, alongside the usual message and inner-exception constructors.
 */
using System;

namespace vApp2
{
    [Serializable]
    public class CplaneException : Exception
    {
        public EnumCPlaneManagerResult CplaneResult;
        public CplaneException() { }
        public CplaneException(string message) : base(message) { }
        public CplaneException(string message, Exception inner) : base(message, inner) { }

        protected CplaneException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        { }

        /// <summary>
        /// Only this constructor sets CplaneResult; every other constructor leaves it at the enum's
        /// default value.
        /// </summary>
        public CplaneException(EnumCPlaneManagerResult Code)
        {
            this.CplaneResult = Code;
        }
    }
}
