/*
 * Small shared helpers: a generic event payload, a one-way control binding, sending a file to the
 * Recycle Bin, and stamping text across an image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace Mars.Common.Tools
{
    public class EventArgs<T> : EventArgs
    {
        public T Data { get; set; }
    }

    public static class BindingExtensions
    {
        /// <summary>
        /// One-way binding: the source's value goes to the control now and whenever the source
        /// tells of its change, never back. (Mono's own Binding leaves INotifyPropertyChanged
        /// unheard.)
        /// </summary>
        public static void AddBinding<TControl, TSource, TValue>(this TControl control, Expression<Func<TControl, TValue>> controlProperty,
            TSource source, Expression<Func<TSource, TValue>> sourceProperty) where TControl : Control where TSource : INotifyPropertyChanged
        {
            // Both lambdas must be plain member accesses such as c => c.Text; anything else, or a
            // field on the control side, fails these casts with InvalidCastException.
            var property = (PropertyInfo)((MemberExpression)controlProperty.Body).Member;
            var name = ((MemberExpression)sourceProperty.Body).Member.Name;
            var read = sourceProperty.Compile();
            PropertyChangedEventHandler push = (s, e) =>
            {
                // A null or empty name means every property changed, so it also updates the
                // control.
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                {
                    property.SetValue(control, read(source));
                }
            };
            // Copies the current value now, before any change is announced.
            push(source, new PropertyChangedEventArgs(name));
            source.PropertyChanged += push;
            // Unhooks on dispose, so the source's event stops holding the handler and, through it,
            // the control.
            control.Disposed += (s, e) => source.PropertyChanged -= push;
        }
    }

    public static class IOUtils
    {
        public static void MoveToRecycleBin(string path)
        {
            // Uses the Visual Basic file API, which can send a file to the Recycle Bin; only error
            // dialogs are shown, with no confirmation.
            FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
        }
    }

    public static class DrawingUtils
    {
        /// <summary>
        /// Writes the text across the middle of the image, half transparent.
        /// </summary>
        public static void DrawDemoText(Image image, string text)
        {
            using (var graphics = Graphics.FromImage(image))
            using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8, image.Width / 12), FontStyle.Bold, GraphicsUnit.Pixel))
            using (var brush = new SolidBrush(Color.FromArgb(128, Color.Red)))
            {
                var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                graphics.DrawString(text, font, brush, new RectangleF(0, 0, image.Width, image.Height), format);
            }
        }
    }
}
