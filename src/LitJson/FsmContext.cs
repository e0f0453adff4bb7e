/*
 * Mutable holder pairing a Lexer with two integers and a flag.
 */
namespace LitJson
{
    using System;

    internal class FsmContext
    {
        public Boolean Return;
        public Int32 NextState;
        public Lexer L;
        public Int32 StateStack;
    }

}
