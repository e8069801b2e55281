/*
 * Attaches a helper value of type T to any object through a static dictionary. Each closed type T
 * gets its own map, which every caller of that T shares, and keys are matched by their own Equals
 * and GetHashCode. AttachedHelper registers the value when it is constructed. Its Dispose disposes
 * the value if it implements IDisposable and then removes the entry. The extension method reads
 * the value back, or null when nothing is attached.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace IxdeTro.Helper
{
    internal static class AttachedDecorator<T> where T : class
    {
        /// <summary>
        /// Entries hold strong references to both key and value until RemoveDecoratorProperty runs.
        /// </summary>
        private static Dictionary<object, T> map = [];

        public static T? GetDecoratorProperty(object obj)
        {
            if (map.TryGetValue(obj, out var decorator))
            {
                return decorator;
            }
            return null;
        }
        public static void SetDecoratorProperty(object obj, T value)
        {
            map[obj] = value;
        }

        public static void RemoveDecoratorProperty(object obj)
        {
            map.Remove(obj);
        }
    }

    internal static class DecoratorExtensions
    {
        public static T? GetDecoratorProperty<T>(this object obj) where T : class
        {
            return AttachedDecorator<T>.GetDecoratorProperty(obj);
        }
    }

    internal class AttachedHelper<T> : IDisposable where T : class
    {
        private object? _obj;

        public AttachedHelper(object obj, T helper)
        {
            _obj = obj;
            AttachedDecorator<T>.SetDecoratorProperty(obj, helper);
        }

        public void Dispose()
        {
            (AttachedDecorator<T>.GetDecoratorProperty(_obj!) as IDisposable)?.Dispose();
            AttachedDecorator<T>.RemoveDecoratorProperty(_obj!);

            _obj = null;
        }
    }
}
