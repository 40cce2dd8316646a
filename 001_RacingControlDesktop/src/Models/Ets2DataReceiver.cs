/*
 * Finds the game's install folder through the Windows uninstall registry entries and copies the
 * bundled telemetry plugin into its plugins folder if it is not already there. It then polls a
 * named shared-memory map every 30 ms. Each time, it copies the first bytes of the map into an
 * Ets2Data structure and moves speed, RPM and gear into Data before raising DataReceived. Start
 * and Stop share the running flag and the MMF field.
 */
using Microsoft.Win32;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace RacingControl.Desktop.Models;
internal class Ets2DataReceiver : GameDataReceiver
{
    private MemoryMappedFile? MMF;
    private MemoryMappedViewAccessor? accessor;
    private const uint
            defaultMapSize = 16384;
    public byte[] RawData { get; private set; } = new byte[defaultMapSize];

    public override async void Start()
    {
        var name = "Steam App 227300";
        // Tries the 64-bit machine hive first, then the user hive, then the 32-bit views and the
        // Wow6432Node path; the first key found wins.
        var key = FindKey(name);
        key ??= FindKey(name, hive: RegistryHive.CurrentUser);
        key ??= FindKey(name, view: RegistryView.Registry32);
        key ??= FindKey(name, hive: RegistryHive.CurrentUser, view: RegistryView.Registry32);
        key ??= FindKey(name, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall");
        key ??= FindKey(name, @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", RegistryHive.LocalMachine, RegistryView.Registry32);
        // A folder that can't be written or a missing bundled plugin is swallowed, and polling
        // still starts.
        try
        {
            if (key != null)
            {
                if (key.GetValue("InstallLocation") is string directory)
                {
                    var pluginName = "ets2-telemetry.dll";
                    var destination = Path.Combine(directory, "bin\\win_x64\\plugins\\");
                    Directory.CreateDirectory(destination);
                    if (!File.Exists(Path.Combine(destination, pluginName)))
                        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pluginName),
                            Path.Combine(destination, pluginName));
                }
            }
        }
        catch (Exception) { }
        key?.Dispose();
        running = true;
        while (running)
        {
            try
            {
                // Opening is retried on every pass until the map exists, so polling can begin
                // before the map is created.
                MMF ??= MemoryMappedFile.OpenExisting("Local\\SimTelemetryETS2");
            }
            catch
            {

            }
            // With no map yet, Data keeps its earlier values but the event still fires.
            if (MMF != null)
                using (var stream = MMF.CreateViewStream())
                using (var reader = new BinaryReader(stream))
                {
                    var size = Marshal.SizeOf(typeof(Ets2Data));
                    // Exactly one structure's worth of bytes is read and pinned, so PtrToStructure
                    // can copy from a fixed address; the handle is released after the fields are
                    // taken.
                    var handle = GCHandle.Alloc(reader.ReadBytes(size), GCHandleType.Pinned);
                    var data = (Ets2Data?)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(Ets2Data));
                    // Scaled by 3.6, so 20.0 becomes 72.
                    Data.Speed = (short)((data?.speed ?? 0) * 3.6);
                    Data.MaxRPM = (short)(data?.engineRpmMax ?? 0);
                    Data.EngineRPM = (short)(data?.engineRpm ?? 0);
                    Data.Gear = (byte)(data?.gear ?? 0);
                    handle.Free();
                }
            DataReceived?.Invoke(Data);
            await Task.Delay(30);
        }
    }

    /// <summary>
    /// 查找游戏安装目录
    /// </summary>
    /// <returns>游戏安装目录的RegistryKey</returns>
    private static RegistryKey? FindKey(
        string name,
        string path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
        RegistryHive hive = RegistryHive.LocalMachine,
        RegistryView view = RegistryView.Registry64
    )
    {
        // The base and parent keys are closed on return, while the returned subkey stays open for
        // the caller. Null comes back if either the path or the name is absent.
        using var baseKey = RegistryKey.OpenBaseKey(hive, view);
        using var parent = baseKey.OpenSubKey(path);
        return parent?.OpenSubKey(name);
    }

    public override void Stop()
    {
        // The loop stops after its current delay. MMF is nulled so a later Start opens the map
        // again.
        running = false;
        MMF?.Dispose();
        MMF = null;
        accessor?.Dispose();
    }
}
