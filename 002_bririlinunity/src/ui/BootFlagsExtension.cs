/*
 * Extension that reports whether every bit of flag is set in source; a flag with no bits set
 * always yields true.
 */
using UnityEngine;
using System;

using bririlin.unity.util;

namespace bririlin.unity.ui
{
    public static class BootFlagsExtension
    {
        public static bool HasFlag(this BootFlags source, BootFlags flag)
        {
            if (source.GetType() != flag.GetType())
            {
                throw new System.ArgumentException("flag は、現在のインスタンスとは異なる型です。");
            }

            return (source & flag) == flag;
        }
    }
}
