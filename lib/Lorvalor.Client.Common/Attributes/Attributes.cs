/*
 * Two attributes that attach metadata to code elements, with enums in a second namespace that give
 * their values. RevisedAttribute holds a revision condition, an author and a date text, and may be
 * applied many times to one element. ThreadSafetyAttribute holds one SafetyKind and an optional
 * description, once per element. Both only store their constructor arguments in read-only
 * properties for reflection to read.
 */
using System;
using Lorvalor.Client.Common.Attributes.Enums;

namespace Lorvalor.Client.Common.Attributes
{
    /// <summary>
    /// Marks code that was revised, by whom and when.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class RevisedAttribute : Attribute
    {
        public RevisionCondition Condition { get; }
        public Author Author { get; }
        public string Date { get; }

        public RevisedAttribute(RevisionCondition condition, Author author, string date)
        {
            Condition = condition;
            Author = author;
            Date = date;
        }
    }

    /// <summary>
    /// Tells from which threads a member may be called.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ThreadSafetyAttribute : Attribute
    {
        public SafetyKind Kind { get; }
        public string Description { get; }

        /// <summary>
        /// The description is optional and stays null when left out.
        /// </summary>
        public ThreadSafetyAttribute(SafetyKind kind, string description = null)
        {
            Kind = kind;
            Description = description;
        }
    }
}

namespace Lorvalor.Client.Common.Attributes.Enums
{
    public enum RevisionCondition
    {
        MeetsM12
    }

    public enum Author
    {
        VK
    }

    public enum SafetyKind
    {
        UIThread,
        DispatcherThread,
        ThreadSafe
    }
}
