// Stand-in for Xamarin.Essentials.DeviceInfo and DevicePlatform: the app runs on the Android phone stand-in.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android here, whatever the host; Xamarin.Essentials reports the platform the app
        /// actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public readonly struct DevicePlatform
    {
        private readonly string _name;

        private DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left._name == right._name;
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => left._name != right._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && other == this;
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name;
    }
}
