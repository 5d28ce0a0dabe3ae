/*
 * Describes fragments: FragmentModel carries a title, key and type and derives a fallback key,
 * while FragmentEntity wraps a Fragment with a fixed key and title plus a change-notifying
 * IsCurrent flag.
 */
using System;
using Telnerio.Media.Libaray.Component;
using Telnerio.Media.Libaray.Model.Data;

namespace Telnerio.Media.Libaray.Model.Component
{
    public class FragmentModel
    {
        public string Title { get; set; }

        public string Key { get; set; }

        public Type FragmentType { get; set; }

        /// <summary>
        /// Falls back from Key to Title to the type's full name, then to empty; with a blank Key
        /// and Title "Home", the result is "Home".
        /// </summary>
        public string InitializedKey => string.IsNullOrWhiteSpace(Key) ? string.IsNullOrWhiteSpace(Title) ? FragmentType?.FullName ?? "" : Title : Key;
    }

    public class FragmentEntity : DictionaryModel
    {
        private readonly string key;
        private readonly string title;
        private readonly Fragment fragment;

        public FragmentEntity(Fragment fragment, string key, bool current = true)
        {
            this.key = key;
            this.fragment = fragment;
            this.IsCurrent = current;
            // Title is read once at construction and kept in the field.
            this.title = fragment.Title;
        }

        public Fragment Fragment => fragment;

        public string Title => title;

        public string Key => key;

        /// <summary>
        /// Stored in the DictionaryModel dictionary under "IsCurrent", so setting it raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsCurrent { get => GetBool(); set => SetBool(value); }
    }
}
