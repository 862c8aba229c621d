using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Talbevia.Reports.Core.ErrorHandling;
using Talbevia.Reports.Core.Properties;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <summary>
	/// Exception thrown when trying to establish a connection for a disconnected connection.
	/// </summary>
	[Serializable]
	public class ConnectionDisconnectedException : TalbeviaException, ISerializable
	{
		/// <summary>
		/// The instance of a connection that the exception was thrown for.
		/// </summary>
		public IAcumaticaConnection Connection { get; }

		/// <inheritdoc />
		public ConnectionDisconnectedException(IAcumaticaConnection connection)
			: base(Resources.ConnectionNotOpen.Format(connection.Name))
		{
			// Only Name, Url and Tenant survive serialization, so a deserialized instance holds a
			// new connection with just these three values.
			Connection = connection;
		}

		/// <inheritdoc />
		protected ConnectionDisconnectedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The keys read here must match the nameof keys written in GetObjectData, which
			// resolve to "Name", "Url" and "Tenant".
			Connection = new AcumaticaConnection
			{
				Name = info.GetString("Name"),
				Url = info.GetString("Url"),
				Tenant = info.GetString("Tenant")
			};
		}

		/// <inheritdoc />
		[SecurityPermission(SecurityAction.LinkDemand, SerializationFormatter = true)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(nameof(Connection.Name), Connection.Name);
			info.AddValue(nameof(Connection.Url), Connection.Url);
			info.AddValue(nameof(Connection.Tenant), Connection.Tenant);
		}
	}
}
