/*
 * Polls three named shared-memory maps, copying a few fields into the shared Data object and
 * raising DataReceived with it after each pass, then waiting 30 ms. Each pass first retries
 * opening any map still missing, then reads static, physics and graphics in that order. The loop
 * runs until Stop clears running.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading.Tasks;
using RacingControl.Desktop;

namespace RacingControl.Desktop.Models;
internal class CorsaDataReceiver : GameDataReceiver
{
    /// <summary>
    /// Each stays null until its map can be opened; a null map's block is skipped, so the fields it
    /// sets keep their last values.
    /// </summary>
    MemoryMappedFile? StaticInfoMMF;
    MemoryMappedFile? GraphicsMMF;
    MemoryMappedFile? PhysicsMMF;

    /// <summary>
    /// Start returns to its caller at the first await; the loop continues after each delay while
    /// running is true.
    /// </summary>
    public override async void Start()
    {
        running = true;

        while (running)
        {
            // Opening throws while the map doesn't exist yet; the exception is swallowed and the
            // open is retried on the next pass.
            try
            {
                if (StaticInfoMMF == null)
                    StaticInfoMMF = MemoryMappedFile.OpenExisting("Local\\acpmf_static");
            }
            catch { }
            try
            {
                if (GraphicsMMF == null)
                    GraphicsMMF = MemoryMappedFile.OpenExisting("Local\\acpmf_graphics");
            }
            catch { }
            try
            {
                if (PhysicsMMF == null)
                    PhysicsMMF = MemoryMappedFile.OpenExisting("Local\\acpmf_physics");
            }
            catch { }

            // static
            if (StaticInfoMMF != null)
            {
                using (var stream = StaticInfoMMF.CreateViewStream())
                using (var reader = new BinaryReader(stream))
                {
                    // Reads the struct's marshaled size from the start of the view and pins the
                    // bytes so PtrToStructure can copy from their address, then frees the pin.
                    var size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(StaticInfo));
                    var gch = System.Runtime.InteropServices.GCHandle.Alloc(reader.ReadBytes(size), System.Runtime.InteropServices.GCHandleType.Pinned);
                    var shared = (StaticInfo?)System.Runtime.InteropServices.Marshal.PtrToStructure(
                                gch.AddrOfPinnedObject(), typeof(StaticInfo));
                    // If no struct comes back, the value falls back to 0.
                    Data.MaxRPM = (short)(shared?.MaxRpm ?? 0);
                    gch.Free();
                }
            }

            // physics
            if (PhysicsMMF != null)
            {
                using (var stream = PhysicsMMF.CreateViewStream())
                using (var reader = new BinaryReader(stream))
                {
                    var size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Physics));
                    var gch = System.Runtime.InteropServices.GCHandle.Alloc(reader.ReadBytes(size), System.Runtime.InteropServices.GCHandleType.Pinned);
                    var shared = (Physics?)System.Runtime.InteropServices.Marshal.PtrToStructure(
                                gch.AddrOfPinnedObject(), typeof(Physics));
                    Data.EngineRPM = (short)(shared?.Rpms ?? 0);
                    Data.Speed = (short)(shared?.SpeedKmh ?? 0);
                    Data.Gear = (byte)(shared?.Gear ?? 0);
                    gch.Free();
                }
            }

            // graphics
            if (GraphicsMMF != null)
            {
                using (var stream = GraphicsMMF.CreateViewStream())
                using (var reader = new BinaryReader(stream))
                {
                    var size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(Graphics));
                    var gch = System.Runtime.InteropServices.GCHandle.Alloc(reader.ReadBytes(size), System.Runtime.InteropServices.GCHandleType.Pinned);
                    var shared = (Graphics?)System.Runtime.InteropServices.Marshal.PtrToStructure(
                                gch.AddrOfPinnedObject(), typeof(Graphics));
                    Data.Position = (byte)(shared?.Position ?? 0);
                    Data.Lap = (byte)(shared?.CompletedLaps ?? 0);
                    Data.LapTime = shared?.iCurrentTime ?? 0;
                    Data.LastTime = shared?.iLastTime ?? 0;
                    // This must run after the physics block so it adjusts the gear just read
                    // there. For example, a physics gear of 3 is reported as 2 while the status is
                    // live, and stays 3 otherwise.
                    if (shared?.Status == AC_STATUS.AC_LIVE)
                        Data.Gear -= 1;
                    gch.Free();
                }
            }

            // Raised on every pass, even when no map is open, with Data still holding its last
            // values.
            DataReceived?.Invoke(Data);

            await Task.Delay(30);
        }
    }

    /// <summary>
    /// Disposes the maps and clears them, so a restart opens them again.
    /// </summary>
    public override void Stop()
    {
        // The loop checks this only after its current delay, then exits.
        running = false;

        StaticInfoMMF?.Dispose();
        GraphicsMMF?.Dispose();
        PhysicsMMF?.Dispose();
        StaticInfoMMF = GraphicsMMF = PhysicsMMF = null;
    }
}
