/*
 * Holds one public, mutable list of strings, field aIp.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Bson;

namespace velnoTro
{
    class JsonStringArray
    {
        /// <summary>
        /// Starts null because it has no initializer.
        /// </summary>
        public List<String> aIp;
    }
}
