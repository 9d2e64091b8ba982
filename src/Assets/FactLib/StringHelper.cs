/*
 * Extension form of IsNullOrEmpty, which can be called on a null reference.
 */
using System;

namespace Assets.FactLib
{
    public static class StringHelper
    {
        public static bool IsNullOrEmpty(this String str)
        {
            return str == null || str.Length == 0;
        }
    }
}
