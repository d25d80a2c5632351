/*
 * Orders strings by comparing raw character codes, ignoring culture, so "Z" sorts before "a".
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace AmazonProductAdvtApi
{
    internal class ParamComparer : System.Collections.Generic.IComparer<string>
    {

        public int Compare(string p1, string p2)
        {
            return String.CompareOrdinal(p1, p2);
        }
    }

}
