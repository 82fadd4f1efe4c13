// Replacement of ReactiveUI.Fody's attribute (not served by any registry): the weaver in Weaver/
// makes each property carrying it raise its change.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
