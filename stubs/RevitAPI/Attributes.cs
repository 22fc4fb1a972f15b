// Stand-in of Revit's API (Autodesk.Revit.Attributes): Revit is a CAD host program that can't be
// had here. Only what SyraTix.cs uses.
namespace Autodesk.Revit.Attributes
{
    using System;

    public enum TransactionMode
    {
        Manual,
        ReadOnly
    }

    public enum RegenerationOption
    {
        Manual
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option)
        {
        }
    }
}
