/*
 * Holds one set of device-wide integer settings and a table of channel records, and saves or
 * restores the whole object graph as a BinaryFormatter stream. SaveToFile writes the instance
 * together with its ChannelInfos array in one call. CreatObjFromFile reads it back through a
 * private binder that resolves only AppData, CHInfoData and CHInfoData[]. The caller supplies and
 * owns the stream, and loading returns a new object rather than filling an existing one.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace SYNOVEX
{
    /// <summary>
    /// BinaryFormatter needs this attribute, and CHInfoData carries it too because its instances
    /// are serialized through ChannelInfos.
    /// </summary>
    [Serializable]
    public class AppData
    {

        /// <summary>
        /// Each property below passes straight through to a private field declared at the end of
        /// the class, with no range check, so any int is stored and saved as given.
        /// </summary>
        public int Sql
        {
            get { return sql; }
            set { sql = value; }
        }

        public int Tot
        {
            get { return tot; }
            set { tot = value; }
        }

        public int Voice
        {
            get { return voice; }
            set { voice = value; }
        }

        public int VoxLv
        {
            get { return voxLv; }
            set { voxLv = value; }
        }

        public int VoxDelayTime
        {
            get { return voxDelayTime; }
            set { voxDelayTime = value; }
        }

        public int FmBand
        {
            get { return fmBand; }
            set { fmBand = value; }
        }

        public int SaveMode
        {
            get { return saveMode; }
            set { saveMode = value; }
        }

        public int Beep
        {
            get { return beep; }
            set { beep = value; }
        }

        public int KeySide1S
        {
            get { return keySide1S; }
            set { keySide1S = value; }
        }

        public int KeySide1L
        {
            get { return keySide1L; }
            set { keySide1L = value; }
        }

        public int KeySide2S
        {
            get { return keySide2S; }
            set { keySide2S = value; }
        }

        public int KeySide2L
        {
            get { return keySide2L; }
            set { keySide2L = value; }
        }

        public int FhssMode
        {
            get { return fhssMode; }
            set { fhssMode = value; }
        }

        /// <summary>
        /// A new object gets sixteen default channel records, but after loading, the array and its
        /// length come from the stream, since BinaryFormatter does not run field initializers or
        /// constructors.
        /// </summary>
        public CHInfoData[] ChannelInfos = new CHInfoData[] 
        {
            new CHInfoData(),
            new CHInfoData(),    
            new CHInfoData(),   
            new CHInfoData(),     
            new CHInfoData(),    
            new CHInfoData(),    
            new CHInfoData(),   
            new CHInfoData(),     
            new CHInfoData(),     
            new CHInfoData(),    
            new CHInfoData(),     
            new CHInfoData(),    
            new CHInfoData(),     
            new CHInfoData(),    
            new CHInfoData(),     
            new CHInfoData() 
        };






        /// <summary>
        /// Writes at the stream's current position and does not close the stream.
        /// </summary>
        public void SaveToFile(Stream s)
        {
            BinaryFormatter binFmt = new BinaryFormatter();
            binFmt.Serialize(s, this);
        }


        public static AppData CreatObjFromFile(Stream s)
        {
            BinaryFormatter binFmt = new BinaryFormatter();
            binFmt.Binder = new AppDataBinder();
            return (AppData)binFmt.Deserialize(s);
        }

        /// <summary>
        /// Any type name other than the three listed aborts the load with SerializationException,
        /// so a new custom type added as a field of either class must also be listed here.
        /// </summary>
        private sealed class AppDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the full type name is compared, and the assembly name recorded in the
                // stream is ignored.
                if (typeName == typeof(AppData).FullName)
                    return typeof(AppData);
                if (typeName == typeof(CHInfoData).FullName)
                    return typeof(CHInfoData);
                if (typeName == typeof(CHInfoData[]).FullName)
                    return typeof(CHInfoData[]);
                throw new SerializationException("Unexpected type in data file: " + typeName);
            }
        }


        /// <summary>
        /// These defaults apply only to objects built with new AppData().
        /// </summary>
        private int sql = 3;
        private int tot = 5;
        private int voice = 1;
        private int voxLv = 0;
        private int voxDelayTime = 0;
        private int fmBand = 1;
        private int saveMode = 1;
        private int beep = 1;
        private int keySide1S = 6;
        private int keySide1L = 2;
        private int keySide2S = 5;
        private int keySide2L = 1;
        private int fhssMode = 0;
        

    }
}
