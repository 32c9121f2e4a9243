/*
 * Holds the storage, credentials, client and mailbox info used together for mailbox work, and
 * releases them all in UnInitlizeClass.
 */
using System;

internal class CCommonAsposeManager
{
	public Aspose.Email.Storage.Pst.PersonalStorage m_pStorage;
	public System.Net.NetworkCredential m_credentials;
	public Aspose.Email.Clients.Exchange.WebService.IEWSClient m_client;
	public Aspose.Email.Clients.Exchange.ExchangeMailboxInfo m_mailboxInfo;

	public void UnInitlizeClass()
	{
		// Each release sits in its own try with an empty catch, so a failure in one release never
		// stops the later ones.
		try
		{
			// When m_pStorage is already null this call throws, the catch swallows it, and the
			// field simply stays null.
			m_pStorage.Dispose();
			m_pStorage = null;
		}
		catch
		{
		}
		try
		{
			(m_credentials as IDisposable)?.Dispose();
			m_credentials = null;
		}
		catch
		{
		}
		try
		{
			m_client?.Dispose();
			m_client = null;
		}
		catch
		{
		}
		try
		{
			(m_mailboxInfo as IDisposable)?.Dispose();
			m_mailboxInfo = null;
		}
		catch
		{
		}
	}
}
