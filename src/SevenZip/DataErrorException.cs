/*
 * Exception in the SevenZip namespace whose message is always "Data Error".
 */
using System;

namespace SevenZip
{
    class DataErrorException : ApplicationException
    {
        public DataErrorException() : base("Data Error") { }
    }
}
