// Stands in for Unity's legacy [RPC] attribute (UnityEngine.RPC), which uLink also honours. It is declared in the global
// namespace so that files importing both UnityEngine and uLink see one [RPC] (a global type is found before imports).
using System;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public sealed class RPCAttribute : Attribute { }
