using NAudio.Wave;

namespace MelroFen.NAudioSpeech
{
    /// <summary>
    /// Interface for audio output device
    /// </summary>
    public interface IOutputDevicePlugin
    {
        /// <summary> Create a output device </summary>
        /// <param name="latency">latency in millisecond unit</param>
        /// <returns>the output device</returns>
        IWavePlayer CreateDevice(int latency);

        /// <summary> Output device's name </summary>
        string Name { get; }

        /// <summary>
        /// Whether the output device is available, e.g. if the driver installed
        /// </summary>
        bool IsAvailable { get; }

        /// <summary> the output device's priority </summary>
        int Priority { get; }
    }
}
