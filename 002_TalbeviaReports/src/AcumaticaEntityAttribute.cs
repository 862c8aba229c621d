/*
 * Two class-level attributes: one is an empty marker, the other records an endpoint name for each
 * API version range, plus a module name.
 */
using System;

namespace Talbevia.Reports
{
	[AttributeUsage(AttributeTargets.Class)]
	class CacheAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AcumaticaEntityAttribute : Attribute
	{
		public string Endpoint;
		public string EndpointPre2019R1;
		public string EndpointPre2018R2;
		public string Module;

		public AcumaticaEntityAttribute(string endpoint, string module)
		{
			Endpoint = endpoint;
			Module = module;
		}

		public AcumaticaEntityAttribute()
		{		
		}
	}
}
