/*
 * Pairs a SimpleContent settings object with a WPF Size; both are set only in the constructor.
 */
using Lorvalor.Client.Configuration.Interfaces;
using System;
using System.Windows;

namespace Lorvalor.Client.Modules.ClientInterface.Content
{
    public class ContentInputs<T> where T : IContentSettings, IEquatable<T>
    {
        public SimpleContent<T> Sett { get; private set; }
        public Size Size { get; private set; }

        public ContentInputs(SimpleContent<T> sett, Size size)
        {
            Size = size;
            Sett = sett;
        }
    }
}
