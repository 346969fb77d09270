/*
 * Declares Action types that clash with System's when both namespaces are imported.
 */
using System;

namespace UploadVisitor.delegates
{
    public delegate void Action();
    public delegate void Action<T1,T2>(T1 obj1,T2 obj2);
    public delegate void ClientStart();
    public delegate void TBLoginChanged(object sender, TBLoginArgs args);
}
