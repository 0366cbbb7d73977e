/*
 * Signal struct whose Code holds one of the three constants: ask, continue or cancel.
 */
using UnityEngine;

namespace TilesHop
{
    public struct SignalSecondChance
    {
        public const int CODE_ASK = 1;
        public const int CODE_CONTINUE = 2;
        public const int CODE_CANCEL = 3;
        public int Code;

        public SignalSecondChance(int code)
        {
            Code = code;
        }
    }
}
