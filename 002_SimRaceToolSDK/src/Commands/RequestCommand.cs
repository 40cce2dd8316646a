/*
 * Holds one queued request: the bytes to write, the delay after writing, and whether the send loop
 * still awaits a reply.
 */
using System;

namespace SimRaceTool.SDK.Commands
{
    internal class RequestCommand(byte[] data)
    {
        public byte[] Data = data;
        public int WaitTime = 1;

        public bool IsWaiting { get; set; } = true;

        public int Status = 0;

        public Action<object>? Callback { get; set; }

        public Action<int>? OnError { get; set; }
    }
}
