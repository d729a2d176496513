using System;

namespace RalbeTia.Models
{
    // UserData.cs names these two (aliases); nothing reads them.
    public static class Constants
    {
    }

    public class SharedException : Exception
    {
    }
}
