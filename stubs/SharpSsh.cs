// Stand-in for Tamir.SharpSsh, which no package registry serves: the members MainForm calls,
// doing the real connection, commands and file copy over SSH.NET.
using System.IO;
using Renci.SshNet;

namespace Tamir.SharpSsh
{
	public class SshExec
	{
		private readonly SshClient m_client;

		public SshExec(string host, string user, string password)
		{
			m_client = new SshClient(host, user, password);
		}

		public void Connect()
		{
			m_client.Connect();
		}

		// Returns what the command wrote to its standard output.
		public string RunCommand(string command)
		{
			using (SshCommand cmd = m_client.RunCommand(command))
				return cmd.Result;
		}

		public void Close()
		{
			m_client.Disconnect();
			m_client.Dispose();
		}
	}

	public abstract class SshTransferProtocolBase
	{
		public abstract void Connect();

		public abstract void Put(string localPath, string remotePath);

		public abstract void Close();
	}

	// Copies over SFTP, which the controller serves without a separate copy program.
	public class Scp : SshTransferProtocolBase
	{
		private readonly SftpClient m_client;

		public Scp(string host, string user, string password)
		{
			m_client = new SftpClient(host, user, password);
		}

		public override void Connect()
		{
			m_client.Connect();
		}

		public override void Put(string localPath, string remotePath)
		{
			using (FileStream input = File.OpenRead(localPath))
				m_client.UploadFile(input, remotePath, true);
		}

		public override void Close()
		{
			m_client.Disconnect();
			m_client.Dispose();
		}
	}
}
