using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace $rootnamespace$
{
  static class Program
  {
    static void Main()
    {
      ChannelServices.RegisterChannel(new TcpChannel($Port$), false);
      RemotingConfiguration.RegisterWellKnownServiceType(typeof($FullPMPTypeName$), "$PersistenceServerName$", WellKnownObjectMode.Singleton);
      System.ServiceProcess.ServiceBase.Run(new System.ServiceProcess.ServiceBase { ServiceName = "$ServerName$" });
    }
  }
}
