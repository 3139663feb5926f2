// Stand-in for the Java.* bindings of Mono.Android (Java.Lang, Java.IO, Java.Interop) on the stand-in device.
using System;
using System.Linq;

namespace Java.Lang
{
    public interface ICharSequence
    {
        int Length();
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Object : IDisposable
    {
        object value;

        public Class Class => new Class(this);

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(int value) => new Object { value = value };

        public static explicit operator int(Object value) => (int)value.value;

        public override string ToString() => value?.ToString() ?? base.ToString();
    }

    public class Class
    {
        readonly object target;

        public Class(object target)
        {
            this.target = target;
        }

        public Reflect.Method GetDeclaredMethod(string name)
        {
            // Matches the name alone, ignoring case, among public methods including inherited
            // ones, and throws InvalidOperationException if none matches; Java's getDeclaredMethod
            // also matches parameter types, case-sensitively, among the class's own methods, and
            // throws NoSuchMethodException.
            return new Reflect.Method(target.GetType().GetMethods().First(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class Thread : Object, IRunnable
    {
        public virtual void Run()
        {
        }
    }

    public static class JavaSystem
    {
        /// <summary>
        /// Follows the phone's clock, which Phone.Wait moves forward, rather than the wall clock
        /// alone as Java does.
        /// </summary>
        public static long CurrentTimeMillis() => Android.Runtime.Phone.Now;
    }
}

namespace Java.Lang.Reflect
{
    public class Method
    {
        readonly System.Reflection.MethodInfo method;

        public Method(System.Reflection.MethodInfo method)
        {
            this.method = method;
        }

        public object Invoke(object target, params object[] args)
        {
            return method.Invoke(target, args);
        }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute()
        {
        }

        public ExportAttribute(string name)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = Normalize(path);
        }

        public File(File parent, string child)
        {
            Path = Normalize(parent.Path + "/" + child);
        }

        static string Normalize(string path)
        {
            while (path.Contains("//"))
            {
                path = path.Replace("//", "/");
            }
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public string Parent => Path == "/" ? null : System.IO.Path.GetDirectoryName(Path);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsFile => System.IO.File.Exists(Path);
        public long Length() => IsFile ? new System.IO.FileInfo(Path).Length : 0;

        public File[] ListFiles()
        {
            return System.IO.Directory.Exists(Path) ? System.IO.Directory.GetFileSystemEntries(Path).Select(p => new File(p)).ToArray() : null;
        }

        public override string ToString() => Path;
    }
}
