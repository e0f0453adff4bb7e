/*
 * Declares three marker attributes with no data and empty constructors, which tag classes by the
 * kind of server call they make: requesting data, or informing the server with or without an
 * acknowledgement.
 */
using UnityEngine;
using System;

namespace APItype
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequestingData : Attribute
    {
        public RequestingData()
        {
            
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class InformServerWithACK : Attribute
    {
        public InformServerWithACK()
        {
            
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class InformServerWithoutACK : Attribute
    {
        public InformServerWithoutACK()
        {
            
        }
    }
}
