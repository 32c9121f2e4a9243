// Stand-in for Aspose.Email (a paid package that is not served): only the types that
// CCommonAsposeManager holds, with the release it calls.
using System;

namespace Aspose.Email.Storage.Pst
{
	internal class PersonalStorage : IDisposable
	{
		public void Dispose()
		{
		}
	}
}

namespace Aspose.Email.Clients.Exchange
{
	internal class ExchangeMailboxInfo
	{
	}
}

namespace Aspose.Email.Clients.Exchange.WebService
{
	internal interface IEWSClient : IDisposable
	{
	}
}
