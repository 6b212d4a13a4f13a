using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace SYNOVEX
{
    public enum WRIFREQ_RESULT
    {
        SUCCESS,
        PASSWORD_ERROR,
        FAILURE
    }

    /// <summary>
    /// 读写频的步骤，进度线程据此刷新进度条。
    /// </summary>
    public enum STATE
    {
        HandShakeStep1,
        HandShakeStep2,
        HandShakeStep3,
        HandShakeStep4,
        ReadStep1,
        ReadStep2,
        ReadStep3,
        WriteStep1,
        WriteStep2
    }

    /// <summary>
    /// Runs one read or one write of the radio's memory over a port that is already open. What is
    /// sent, and what the radio answers:
    ///   HandShakeStep1  "PROGRAM"                       ACK: programming mode
    ///   HandShakeStep2  'K' + password                  ACK, or NAK for a wrong password
    ///   HandShakeStep3  'N' + password to keep          ACK (a read keeps the password it gave)
    ///   HandShakeStep4  'I'                             the size of its memory, 2 bytes, high first
    ///   ReadStep1..3    'R' + address                   'D' + address + 8 bytes of memory
    ///   WriteStep1..2   'W' + address + 8 bytes         ACK
    /// Passwords are 6 bytes and addresses 2 bytes, high first. The memory holds the channels, one
    /// record of ChannelSize bytes each, then the settings: texts as fixed-width ASCII padded with
    /// zeros, ints as single bytes.
    /// </summary>
    public class WriFreq
    {
        private const byte ACK = 0x06;
        private const byte NAK = 0x15;
        private const int BlockSize = 8;
        private const int PasswordSize = 6;
        private const int ChannelCount = 16;
        private const int ChannelSize = 80;
        private const int SettingsSize = 16;
        private const int MemorySize = ChannelCount * ChannelSize + SettingsSize;
        private const int ReplyTimeout = 2000;

        public volatile bool flagTransmitting = false;
        public volatile STATE state = STATE.HandShakeStep1;
        public volatile int eepAddr = 0;
        public AppData BufForAppData = null;

        private SerialPort sP;
        private AppData data = null;
        private string password;
        private string newPassword;

        public WriFreq(SerialPort sP, string password)
        {
            this.sP = sP;
            this.password = password;
            this.newPassword = password;
        }

        public WriFreq(SerialPort sP, AppData data, string password, string newPassword, bool modifyPassword)
        {
            this.sP = sP;
            this.data = data;
            this.password = password;
            this.newPassword = modifyPassword ? newPassword : password;
        }

        /// <summary>
        /// A radio that does not answer within ReplyTimeout, or answers out of turn, ends in FAILURE.
        /// </summary>
        public WRIFREQ_RESULT DoIt()
        {
            flagTransmitting = true;
            try
            {
                sP.DiscardInBuffer();
                state = STATE.HandShakeStep1;
                if (Ask(Encoding.ASCII.GetBytes("PROGRAM"), 1)[0] != ACK)
                    return WRIFREQ_RESULT.FAILURE;
                state = STATE.HandShakeStep2;
                byte reply = Ask(Command('K', Text(password, PasswordSize)), 1)[0];
                if (reply == NAK)
                    return WRIFREQ_RESULT.PASSWORD_ERROR;
                state = STATE.HandShakeStep3;
                if (reply != ACK || Ask(Command('N', Text(newPassword, PasswordSize)), 1)[0] != ACK)
                    return WRIFREQ_RESULT.FAILURE;
                state = STATE.HandShakeStep4;
                byte[] size = Ask(new byte[] { (byte)'I' }, 2);
                if ((size[0] << 8 | size[1]) < MemorySize)
                    return WRIFREQ_RESULT.FAILURE;
                return data == null ? Read() : Write();
            }
            catch (TimeoutException)
            {
                return WRIFREQ_RESULT.FAILURE;
            }
            catch (IOException)
            {
                return WRIFREQ_RESULT.FAILURE;
            }
            finally
            {
                flagTransmitting = false;
            }
        }

        private WRIFREQ_RESULT Read()
        {
            byte[] memory = new byte[MemorySize];
            for (int addr = 0; addr < MemorySize; addr += BlockSize)
            {
                eepAddr = addr;
                state = STATE.ReadStep1;
                byte[] request = Command('R', Address(addr));
                state = STATE.ReadStep2;
                byte[] reply = Ask(request, 3 + BlockSize);
                if (reply[0] != 'D' || reply[1] != request[1] || reply[2] != request[2])
                    return WRIFREQ_RESULT.FAILURE;
                state = STATE.ReadStep3;
                Array.Copy(reply, 3, memory, addr, BlockSize);
            }
            BufForAppData = FromMemory(memory);
            return WRIFREQ_RESULT.SUCCESS;
        }

        private WRIFREQ_RESULT Write()
        {
            byte[] memory = ToMemory(data);
            for (int addr = 0; addr < MemorySize; addr += BlockSize)
            {
                eepAddr = addr;
                state = STATE.WriteStep1;
                byte[] block = new byte[BlockSize];
                Array.Copy(memory, addr, block, 0, BlockSize);
                byte[] request = Command('W', Address(addr), block);
                state = STATE.WriteStep2;
                if (Ask(request, 1)[0] != ACK)
                    return WRIFREQ_RESULT.FAILURE;
            }
            return WRIFREQ_RESULT.SUCCESS;
        }

        /// <summary>
        /// Sends a command and waits for an answer of exactly count bytes. The deadline is kept here:
        /// Mono's SerialPort.ReadTimeout starts again whenever a signal, such as the collector's,
        /// breaks its wait, so it never ends while the progress thread runs.
        /// </summary>
        private byte[] Ask(byte[] command, int count)
        {
            sP.Write(command, 0, command.Length);
            byte[] answer = new byte[count];
            DateTime deadline = DateTime.Now.AddMilliseconds(ReplyTimeout);
            for (int got = 0; got < count; )
            {
                if (sP.BytesToRead > 0)
                    got += sP.Read(answer, got, count - got);
                else if (DateTime.Now < deadline)
                    Thread.Sleep(1);
                else
                    throw new TimeoutException();
            }
            return answer;
        }

        private static byte[] Command(char code, params byte[][] parts)
        {
            MemoryStream command = new MemoryStream();
            command.WriteByte((byte)code);
            foreach (byte[] part in parts)
                command.Write(part, 0, part.Length);
            return command.ToArray();
        }

        private static byte[] Address(int addr)
        {
            return new byte[] { (byte)(addr >> 8), (byte)addr };
        }

        private static byte[] Text(string text, int width)
        {
            byte[] field = new byte[width];
            byte[] ascii = Encoding.ASCII.GetBytes(text ?? "");
            Array.Copy(ascii, field, Math.Min(width, ascii.Length));
            return field;
        }

        private static string Text(byte[] memory, int offset, int width)
        {
            int end = Array.IndexOf(memory, (byte)0, offset, width);
            return Encoding.ASCII.GetString(memory, offset, (end < 0 ? offset + width : end) - offset);
        }

        /// <summary>
        /// Widths of the texts of a channel record: No, RxFreq, TxFreq, Cts_dcs_decoder,
        /// Cts_dcs_encoder and FhssCode. The record's ints follow them.
        /// </summary>
        private static readonly int[] TextWidths = { 8, 12, 12, 12, 12, 16 };

        private static byte[] ToMemory(AppData appData)
        {
            MemoryStream memory = new MemoryStream(new byte[MemorySize]);
            for (int i = 0; i < ChannelCount; i++)
            {
                CHInfoData ch = appData.ChannelInfos[i];
                memory.Position = i * ChannelSize;
                string[] texts = { ch.No, ch.RxFreq, ch.TxFreq, ch.Cts_dcs_decoder, ch.Cts_dcs_encoder, ch.FhssCode };
                for (int t = 0; t < texts.Length; t++)
                    memory.Write(Text(texts[t], TextWidths[t]), 0, TextWidths[t]);
                foreach (int value in new int[] { ch.TxPower, ch.BandWide, ch.ScanAdd, ch.BusyLock, ch.Fhss, ch.Scram, ch.LearnFhss })
                    memory.WriteByte((byte)value);
            }
            memory.Position = ChannelCount * ChannelSize;
            foreach (int value in new int[] { appData.Sql, appData.Tot, appData.Voice, appData.VoxLv, appData.VoxDelayTime, appData.FmBand,
                appData.SaveMode, appData.Beep, appData.KeySide1S, appData.KeySide1L, appData.KeySide2S, appData.KeySide2L, appData.FhssMode })
                memory.WriteByte((byte)value);
            return memory.ToArray();
        }

        private static AppData FromMemory(byte[] memory)
        {
            AppData appData = new AppData();
            for (int i = 0; i < ChannelCount; i++)
            {
                CHInfoData ch = appData.ChannelInfos[i];
                int pos = i * ChannelSize;
                string[] texts = new string[TextWidths.Length];
                for (int t = 0; t < texts.Length; pos += TextWidths[t++])
                    texts[t] = Text(memory, pos, TextWidths[t]);
                ch.No = texts[0];
                ch.RxFreq = texts[1];
                ch.TxFreq = texts[2];
                ch.Cts_dcs_decoder = texts[3];
                ch.Cts_dcs_encoder = texts[4];
                ch.FhssCode = texts[5];
                ch.TxPower = memory[pos++];
                ch.BandWide = memory[pos++];
                ch.ScanAdd = memory[pos++];
                ch.BusyLock = memory[pos++];
                ch.Fhss = memory[pos++];
                ch.Scram = memory[pos++];
                ch.LearnFhss = memory[pos++];
            }
            int p = ChannelCount * ChannelSize;
            appData.Sql = memory[p++];
            appData.Tot = memory[p++];
            appData.Voice = memory[p++];
            appData.VoxLv = memory[p++];
            appData.VoxDelayTime = memory[p++];
            appData.FmBand = memory[p++];
            appData.SaveMode = memory[p++];
            appData.Beep = memory[p++];
            appData.KeySide1S = memory[p++];
            appData.KeySide1L = memory[p++];
            appData.KeySide2S = memory[p++];
            appData.KeySide2L = memory[p++];
            appData.FhssMode = memory[p++];
            return appData;
        }
    }
}
