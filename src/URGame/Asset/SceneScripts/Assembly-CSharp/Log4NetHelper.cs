/*
 * Static logging methods; as shown, each call returns without doing anything.
 */
using System;

public class Log4NetHelper
{

    public static void log(string msg)
    {
    }
    public static void error(object msg, System.Exception ex)
    {
    }

    public static void customError(string msg)
    {
    }
}
