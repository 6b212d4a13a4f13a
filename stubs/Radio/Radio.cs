// Stand-in for the radio, a device this machine lacks. It holds a memory, blank at start, and a
// password, and answers the programming protocol of SYNOVEX.WriFreq on its end of the cable (a pty
// of the pair that socat makes): it checks the password, stores what is written, returns what was
// stored and changes its password when told. One log line a command.
// Usage: mono Radio.exe RADIO_END [PASSWORD]
using System;
using System.IO;
using System.Text;

class Radio
{
    const byte ACK = 0x06;
    const byte NAK = 0x15;
    const int BlockSize = 8;

    static byte[] memory = new byte[2048];
    static string password;
    static FileStream input;
    static FileStream output;

    static void Main(string[] args)
    {
        password = args.Length > 1 ? args[1] : "";
        // One stream a direction: Mono's FileStream on a tty sends what it read back out when the
        // same stream is written.
        input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
        bool unlocked = false;
        Console.WriteLine("radio: on " + args[0] + ", " + memory.Length + " bytes of memory");
        while (true)
        {
            int command = input.ReadByte();
            if (command < 0)
                return;
            if (command == 'P' && Text(Read(6)) == "ROGRAM")
            {
                unlocked = false;
                Log("programming mode", ACK);
            }
            else if (command == 'K')
            {
                unlocked = Text(Read(6)) == password;
                Log(unlocked ? "password accepted" : "password refused", unlocked ? ACK : NAK);
            }
            else if (!unlocked)
            {
                Log("command " + (char)command + " refused while locked", NAK);
            }
            else if (command == 'N')
            {
                password = Text(Read(6));
                Log("password set", ACK);
            }
            else if (command == 'I')
            {
                Log("memory size asked", (byte)(memory.Length >> 8), (byte)memory.Length);
            }
            else if (command == 'R')
            {
                byte[] address = Read(2);
                int at = address[0] << 8 | address[1];
                byte[] reply = new byte[3 + BlockSize];
                reply[0] = (byte)'D';
                Array.Copy(address, 0, reply, 1, 2);
                Array.Copy(memory, at, reply, 3, BlockSize);
                Log("read " + at.ToString("X4"), reply);
            }
            else if (command == 'W')
            {
                byte[] address = Read(2);
                int at = address[0] << 8 | address[1];
                Array.Copy(Read(BlockSize), 0, memory, at, BlockSize);
                Log("write " + at.ToString("X4"), ACK);
            }
            else
            {
                Console.WriteLine("radio: unknown byte " + command);
            }
        }
    }

    static byte[] Read(int count)
    {
        byte[] buffer = new byte[count];
        for (int got = 0; got < count; )
            got += input.Read(buffer, got, count - got);
        return buffer;
    }

    static string Text(byte[] field)
    {
        int end = Array.IndexOf(field, (byte)0);
        return Encoding.ASCII.GetString(field, 0, end < 0 ? field.Length : end);
    }

    static void Log(string what, params byte[] reply)
    {
        Console.WriteLine("radio: " + what);
        output.Write(reply, 0, reply.Length);
        output.Flush();
    }
}
