/*
 * Describes one channel record as string and int properties over private fields, each with a
 * default, and is serialized as an element of AppData.ChannelInfos.
 */
using System;

namespace SYNOVEX
{
    [Serializable]
    public class CHInfoData
    {
        /// <summary>
        /// These properties pass values straight through with no checks, so the format and range of
        /// the strings and ints are left to the code that sets them.
        /// </summary>
        public string No
        {
            get { return no; }
            set { no = value; }
        }

        /// <summary>
        /// Frequencies are kept as text rather than numbers, so no parsing happens here, and a new
        /// record starts with empty strings.
        /// </summary>
        public string RxFreq
        {
            get { return rxFreq; }
            set { rxFreq = value; }
        }

        public string TxFreq
        {
            get { return txFreq; }
            set { txFreq = value; }
        }

        public string Cts_dcs_decoder
        {
            get { return cts_dcs_decoder; }
            set { cts_dcs_decoder = value; }
        }

        public string Cts_dcs_encoder
        {
            get { return cts_dcs_encoder; }
            set { cts_dcs_encoder = value; }
        }

        public int TxPower
        {
            get { return txPower; }
            set { txPower = value; }
        }

        public int BandWide
        {
            get { return bandWide; }
            set { bandWide = value; }
        }

        public int ScanAdd
        {
            get { return scanAdd; }
            set { scanAdd = value; }
        }

        public int BusyLock
        {
            get { return busyLock; }
            set { busyLock = value; }
        }

        public int Fhss
        {
            get { return fhss; }
            set { fhss = value; }
        }

        public int Scram
        {
            get { return scram; }
            set { scram = value; }
        }


        /// <summary>
        /// Unlike Fhss and Scram, which start at 0, a new record has LearnFhss set to 1.
        /// </summary>
        public int LearnFhss
        {
            get { return learnFhss; }
            set { learnFhss = value; }
        }

        public string FhssCode
        {
            get { return fhssCode; }
            set { fhssCode = value; }
        }

        // 通道号
        private string no = "";
        // 接收频率
        private string rxFreq = "";
        // 发射频率
        private string txFreq = "";
        // 接收饮频模式，OFF、CTCSS/DCS、CTC、CTDC、DTC
        private string cts_dcs_decoder = "OFF";
        // 发射饮频模式，OFF、CTCSS/DCS、CTC、CTDC、DTC
        private string cts_dcs_encoder = "OFF";
        // 发射功率
        private int txPower = 1;
        // 接收带宽
        private int bandWide = 0;
        //	增补信道
        private int scanAdd = 0;
        //	繁忙锁定
        private int busyLock = 0;
        //	跳频
        private int fhss = 0;
        //	加扰
        private int scram = 0;
        //	主动学习
        private int learnFhss = 1;

        /// <summary>
        /// Defaults to eight zero characters, and like the other strings it is stored as given with
        /// no length check.
        /// </summary>
        private string fhssCode = "00000000";









    }
}
