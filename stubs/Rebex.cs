// Stand-in for Rebex.Net (served only with a paid licence key): the members DeviceStatus calls,
// over SSH.NET. A refused login and a command that times out raise SshException with the
// messages its callers look for; so does a login on a session that is not connected.
using System;
using System.Net.Sockets;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Rebex.Net
{
	public enum SshState
	{
		Disconnected,
		Connected,
		Authenticated
	}

	public class SshException : Exception
	{
		public SshException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	public class SshPrivateKey
	{
		internal readonly PrivateKeyFile Key;

		public SshPrivateKey(string path, string passphrase)
		{
			Key = new PrivateKeyFile(path, passphrase);
		}
	}

	public class SshSession : IDisposable
	{
		private string m_host;
		internal SshClient Client;

		public SshState State { get; private set; }

		public bool IsConnected
		{
			get { return Client != null && Client.IsConnected; }
		}

		// Checks that the server answers; SSH.NET logs in as it connects, so the session itself
		// is opened by Authenticate.
		public void Connect(string host)
		{
			try
			{
				using (TcpClient probe = new TcpClient(host, 22))
				{
				}
			}
			catch (SocketException ex)
			{
				throw new SshException(ex.Message, ex);
			}
			m_host = host;
			State = SshState.Connected;
		}

		public void Authenticate(string user, string password)
		{
			Login(new PasswordAuthenticationMethod(user, password));
		}

		public void Authenticate(string user, SshPrivateKey key)
		{
			Login(new PrivateKeyAuthenticationMethod(user, key.Key));
		}

		private void Login(AuthenticationMethod method)
		{
			if (State == SshState.Disconnected)
				throw new SshException("The session is not connected.", null);
			SshClient client = new SshClient(new ConnectionInfo(m_host, method.Username, method));
			try
			{
				client.Connect();
			}
			catch (SshAuthenticationException ex)
			{
				client.Dispose();
				throw new SshException("The password or user name is incorrect.", ex);
			}
			catch (Exception ex)
			{
				client.Dispose();
				throw new SshException(ex.Message, ex);
			}
			Dispose();
			Client = client;
			State = SshState.Authenticated;
		}

		public void Disconnect()
		{
			if (Client != null)
				Client.Disconnect();
			State = SshState.Disconnected;
		}

		public void Dispose()
		{
			if (Client != null)
				Client.Dispose();
			Client = null;
		}
	}

	public class Ssh
	{
		private SshSession m_session;

		// Milliseconds a command may run.
		public int Timeout { get; set; } = 60000;

		public void Bind(SshSession session)
		{
			m_session = session;
		}

		// Returns what the command wrote to its standard output.
		public string RunCommand(string command)
		{
			using (SshCommand cmd = m_session.Client.CreateCommand(command))
			{
				cmd.CommandTimeout = TimeSpan.FromMilliseconds(Timeout);
				try
				{
					return cmd.Execute();
				}
				catch (SshOperationTimeoutException ex)
				{
					throw new SshException("The command did not finish: reading timed out.", ex);
				}
			}
		}
	}
}
