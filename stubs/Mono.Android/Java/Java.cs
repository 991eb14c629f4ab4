// Stand-in for the Java runtime classes 005 uses (Java.Lang, Java.Security, Java.Util), as bound by Xamarin.Android.
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        /// <summary>
        /// Always zero here; a bound Java object on Android has a non-zero JNI handle.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() => Dispose(true);
        /// <summary>
        /// Empty here; Android releases the Java reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface ICharSequence : Android.Runtime.IJavaObject
    {
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;
        public String(string s) => _value = s;
        public override string ToString() => _value;
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }
}

namespace Java.Security
{
    public class NoSuchAlgorithmException : Java.Lang.Exception
    {
        public NoSuchAlgorithmException(string message) : base(message) { }
    }

    /// <summary>Hashes for real with .NET's algorithms.</summary>
    public sealed class MessageDigest : Java.Lang.Object
    {
        private readonly IncrementalHash _hash;
        private MessageDigest(IncrementalHash hash) => _hash = hash;

        public static MessageDigest GetInstance(string algorithm)
        {
            // Other names, SHA-384 among them, throw here though Android's providers offer them.
            var name = algorithm.ToUpperInvariant().Replace("-", "") switch
            {
                "SHA" or "SHA1" => HashAlgorithmName.SHA1,
                "SHA256" => HashAlgorithmName.SHA256,
                "SHA512" => HashAlgorithmName.SHA512,
                "MD5" => HashAlgorithmName.MD5,
                _ => throw new NoSuchAlgorithmException(algorithm + " MessageDigest not available"),
            };
            return new MessageDigest(IncrementalHash.CreateHash(name));
        }

        public void Update(byte[] input) => _hash.AppendData(input);
        public byte[] Digest() => _hash.GetHashAndReset();
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private readonly string _name;
        private Locale(string name) => _name = name;

        /// <summary>The phone's language: this machine's culture, en_US when it has none.</summary>
        public static Locale Default => new Locale(CultureInfo.CurrentUICulture.Name is { Length: > 0 } n ? n.Replace('-', '_') : "en_US");

        public override string ToString() => _name;
    }
}
