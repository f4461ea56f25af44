/*
 * Serializable holder of three DateTime values and one int, each set once by the constructor from
 * the argument of the same name.
 */
using UnityEngine;
using System;

namespace SyvoNo.Triglav
{
    [Serializable]
    public class GoogleLVLSaveDataSet
    {
        public DateTime timestamp;
        public DateTime VT;
        public DateTime GT;
        public int      GR;

        public GoogleLVLSaveDataSet(DateTime timestamp, DateTime VT, DateTime GT, int GR)
        {
            this.timestamp = timestamp;
            this.VT = VT;
            this.GT = GT;
            this.GR = GR;
        }

    } /* class */
} /* namespace */
