using System;
using SimpleJson;

namespace SimpleFramework
{
    /// <summary>
    /// Fixed codes 101 to 103, which must stay distinct from each other.
    /// </summary>
    public class Protocal
    {

        public const int Connect = 101;        //支持 -连接服务器
        public const int Exception = 102;        //支持 -异常掉线
        public const int Disconnect = 103;        //支持 -正常断线 


    }
}
