/*
 * Marks the properties that Validate() re-assigns so their setter checks run again.
 */
using System;

namespace Telnerio.Media.Updater.Model
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValidateAttribute : Attribute
    {
        public ValidateAttribute() { }
    }
}
