using System;
using System.Linq;
using System.Text;
using cz.ZentaVia.Core;

namespace cz.ZentaVia.Web.WebSockets
{
    internal static class DataFrameBuilder
    {
        public static DataFrame TextData(string text)
        {
            if(text==null)
            return new DataFrame()
            {
                FrameType = Enums.eDataFrameType.Text,
                IsComplete = true
            };
            return new DataFrame()
            {
                FrameType = Enums.eDataFrameType.Text,
                IsComplete = true,
                _payload = Encoding.UTF8.GetBytes(text)
            };
        }

        public static DataFrame BinaryData(byte[] bin)
        {
            return new DataFrame()
            {
                FrameType = Enums.eDataFrameType.Binary,
                IsComplete = true,
                _payload = bin
            };
        }

        public static DataFrame Close(Enums.eWebSocketCloseReason reason)
        {
            return new DataFrame()
            {
                FrameType = Enums.eDataFrameType.ConnectionClose,
                IsComplete = true,
                _payload = BitConverter.GetBytes((ushort)(short)reason).Reverse().ToArray()
            };
        }

        public static DataFrame Pong()
        {
            return new DataFrame()
            {
                FrameType = Enums.eDataFrameType.Pong,
                IsComplete = true
            };
        }


    }
}
