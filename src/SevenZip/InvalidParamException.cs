/*
 * Exception in the SevenZip namespace whose message is always "Invalid Parameter".
 */
using System;

namespace SevenZip
{
    class InvalidParamException : ApplicationException
    {
        public InvalidParamException() : base("Invalid Parameter") { }
    }
}
