/*
 * Reads an instance field or calls an instance method by name through reflection, public or not.
 * An unknown name makes GetField or GetMethod return null, which throws NullReferenceException
 * here. An exception inside the called method arrives wrapped in TargetInvocationException.
 */
using System.Reflection;

namespace Framework.Tests
{
    /// <summary>Reaches the controls and handlers that a designer-made window keeps private.</summary>
    public static class Private
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Flags).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, Flags).Invoke(owner, args);
        }
    }
}
