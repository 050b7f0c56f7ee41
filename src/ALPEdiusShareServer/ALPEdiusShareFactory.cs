using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.IO;
using System.Linq;

using Atlas.Framework.Plugins.ServicesDataModel;
using Atlas.SoftwareConfiguration.Services.Contracts;
using Atlas.Service.Contracts;
using Atlas.Service.Sal;
using Atlas.SoftwareConfiguration.Services.BasecampDataStoreService;
using Atlas.SoftwareConfiguration.Services.GeneralDataStoreService;
using Atlas.SoftwareConfiguration.Services.K2ConfigService;
using Atlas.SoftwareConfiguration.Services.K2RemoteStorageServices;
using Atlas.Framework.Plugins.ALPlugin;
using Aurora.SDB;
using Aurora.XMOS;

namespace ALPEdiusShareServer
{
/**************************************************************************/
/// <summary>
/// <see cref="IALPEdiusShareFactory"/>
/// </summary>
[Guid("62f6543f-eaa9-32d7-8eb3-0710b002d1d9")]
[ClassInterface(ClassInterfaceType.None)]
public class ALPEdiusShareFactory : IDisposable, IALPEdiusShareFactory
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public ALPEdiusShareFactory()
	{
		Initialize(this);
	}

	/// <summary>
	/// Destructor.
	/// </summary>
	~ALPEdiusShareFactory()
	{
		Cleanup(this);
	}

	/// <summary>
	/// <see cref="IDisposable.Dispose"/>
	/// </summary>
	public void Dispose()
	{
		// The finalizer and Dispose both go through the static Cleanup, and the m_bInitialized
		// check makes the second call a no-op. A forced GC runs only when this was the last
		// instance and the shared clients were torn down.
		if (Cleanup(this))
			System.GC.Collect();
		System.GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Release the resource and the reference counts.
	/// </summary>
	public void Cleanup()
	{
		// Same as Dispose, so calling both is harmless.
		Dispose();
	}

	/// <summary>
	/// Create a drag-drop factory, without special handling for version synching.
	/// </summary>
	/// <returns></returns>
	public IALPEdiusDropTarget CreateDropTarget()
	{
		return new ALPEdiusDropTargetImpl(this);
	}

	/// <summary>
	/// Get the data object from some packed data.
	/// </summary>
	/// <param name="strPackedData">The packed data retrieved as from SerializeItem and stored.</param>
	/// <param name="dataType">The type for how to unpack the packed data.</param>
	/// <returns></returns>
	public IALPData GetDataFromPackedData(string strPackedData, ALPDataType dataType)
	{
		try
		{
			// Any failure inside a generator is reported as null, including a bad type, unparsable
			// packed data, an unreachable service or a missing shared client. The same happens
			// when the created object is not an IALPData.
			return GetItemGenerator(dataType)(strPackedData) as IALPData;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Get target locations to send the assets. This is needed for sending project to
	/// self-contained RenderQ. Even though there may be multiple RenderQs, the target
	/// is currently singular. In EDIUS implemenation, MediaDirectory is actually read
	/// from the computer system management module.
	/// </summary>
	/// <returns>Enumeration of IALPLocation</returns>
	public IEnumData GetTargetLocations()
	{
		IEnumData ret;

		try
		{
			PlayoutConfigData pPlayoutSoftware = GetSettings();

			Type type = typeof(object);
			// The array is sized for every client, and null clients are skipped. nCount then holds
			// the number actually filled, and the array is trimmed to that length. For example, 4
			// clients with 1 null give 3 locations.
			Array arrScratch = Array.CreateInstance(type, pPlayoutSoftware.PlayoutClients.Count);
			int nCount = 0;
			foreach (ClientData pClientData in pPlayoutSoftware.PlayoutClients)
				if (null != pClientData)
					arrScratch.SetValue(new ALPLocationImpl(pClientData.Name, pClientData.FTPHost,
						string.IsNullOrEmpty(pPlayoutSoftware.MediaDirectory) ? "" : "V:", pPlayoutSoftware.MediaDirectory), nCount++);
			if (nCount != arrScratch.Length)
			{
				Array arr2 = Array.CreateInstance(type, nCount);
				Array.Copy(arrScratch, arr2, nCount);
				arrScratch = arr2;
			}

			ret = new EnumDataImpl(arrScratch);
		}
		catch
		{
			// If the playout settings cannot be read, or their client list is null, the caller
			// gets null rather than an empty enumeration.
			ret = null;
		}
		return ret;
	}

	/// <summary>
	/// Get the GUID associated with a particular type.
	/// </summary>
	/// <param name="dataType"></param>
	/// <returns></returns>
	internal Guid GetID(ALPDataType dataType)
	{
		switch (dataType)
		{
			case ALPDataType.K2Asset:
				// A K2Asset or SDB id is read from the shared factory, which is null before
				// initialization or after the last Cleanup. In that case this throws
				// NullReferenceException.
				lock (s_objRefLock)
					return s_factoryAsset.Id;

			case ALPDataType.SDB:
				lock (s_objRefLock)
					return s_factoryAurora.Id;

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Get the target type proper according to the data type indicated.
	/// </summary>
	/// <param name="dataType"></param>
	/// <returns></returns>
	internal Type GetTargetType(ALPDataType dataType)
	{
		switch (dataType)
		{
			case ALPDataType.K2Asset:
				return typeof(IK2Asset);

			case ALPDataType.SDB:
				return typeof(ISDBData);

			case ALPDataType.Location:
				return typeof(IALPLocation);

			case ALPDataType.Format:
				return typeof(IALPFormat);

			case ALPDataType.AddressComparer:
				return typeof(IALPAddressComparer);

			case ALPDataType.ClipMarker:
			case ALPDataType.ClipMarkerEvent:
				return typeof(IALPClipMarker);

			case ALPDataType.ClipMarkerList:
			case ALPDataType.ClipMarkerWatcher:
				return typeof(IALPClipMarkerList);

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Constructor for packed data according to a particular type.
	/// </summary>
	/// <param name="dataType"></param>
	/// <returns></returns>
	internal ItemGenerator GetItemGenerator(ALPDataType dataType)
	{
		switch (dataType)
		{
			case ALPDataType.K2Asset:
				return (x) => GetK2AssetItem(x);

			case ALPDataType.SDB:
				return (x) => new SDBDataImpl(GetPlaceholder(x), x, s_objRefLock);

			case ALPDataType.Location:
				return (x) => new ALPLocationImpl(x);

			case ALPDataType.Format:
				return (x) => new ALPFormatImpl(GetConfigData(), x, s_objRefLock);

			case ALPDataType.AddressComparer:
				return (x) => new ALPAddressComparerImpl(x);

			case ALPDataType.ClipMarker:
				return (x) =>
					{
						string strClipUri;
						string strProxyPath;
						Marker pMarker = GetMarker(x, out strClipUri, out strProxyPath);
						return new ALPClipMarkerDataImpl(pMarker, strClipUri, strProxyPath, s_objRefLock);
					};

			case ALPDataType.ClipMarkerList:
				return (x) =>
					{
						string strClipUri = NormalizeUriForMarkerList(x);
						return new ALPClipMarkerListImpl(new ItemGenerator(GetMarkerList), strClipUri, s_objRefLock);
					};

			case ALPDataType.ClipMarkerEvent:
				return (x) => new ALPClipMarkerEventImpl(x);

			case ALPDataType.ClipMarkerWatcher:
				return (x) => GetClipMarkerWatcher(x);

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Constructor for a function to authorize a GUID vs. packed data according to a particular type.
	/// </summary>
	/// <param name="dataType"></param>
	/// <returns></returns>
	internal ItemAuthorizer GetItemAuthorizer(ALPDataType dataType)
	{
		switch (dataType)
		{
			case ALPDataType.K2Asset:
				return (x, y) => ServiceAssetAuthorizer(x, y);

			case ALPDataType.SDB:
				return (x, y) => SDBPlaceholderAuthorizer(x, y);

			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Update a placeholder on the SDB server.
	/// </summary>
	/// <param name="placeholder">The placeholder to be updated.</param>
	/// <returns></returns>
	internal static bool UpdatePlaceholder(SDBPlaceholder placeholder)
	{
		lock (s_objRefLock)
			return (null != s_sdbClient) ? s_sdbClient.UpdatePlaceholder(placeholder) : false;
	}

	/// <summary>
	/// Get a K2 Asset item handle.
	/// See SerializeItem
	/// See K2Asset.SerializeItem
	/// See ALPEdiusDropTargetImpl.SetItem
	/// </summary>
	/// <param name="strPackedData"></param>
	/// <returns></returns>
	private IK2Asset GetK2AssetItem(string strPackedData)
	{
		// Unpack the data...
		ServicesMediaObjectId id = new ServicesMediaObjectId(strPackedData);
		// Only packed data identifying an Asset item is accepted, which is the same rule
		// ServiceAssetAuthorizer applies.
		if ("Asset" != id.ItemType)
			throw new ArgumentException();

		try
		{
			// Any failure while resolving the SAN location falls through to the plain K2AssetImpl
			// built at the end. A missing summit association or MDI match does the same. This
			// method therefore only throws when that fallback fails.
			lock (s_objRefLock)
			{
				MediaFrameCoreData coreData = s_bcdsaData.RetrieveBasecampCoreData();
				using (AssetSal assetSal = new AssetSal(coreData.CoreHostname, 80, true))
				{
					// Retrieve the summit device association using Asset Service.
					AssociationList associationList = assetSal.GetAssociationInAsset(id.ItemId);

					foreach (Association association in associationList)
					{
						// Association requires to be same as summit proxy in the same domain.
						if (association.Domain != coreData.Domain || association.RegisteredType != s_regtypeSummit)
							continue;

						// Collect information of physical client and SAN settings (Available SAN device).
						// Summit MDI Configurations
						SummitMDIConfigurationDataList mdiDataList = s_bcdsaData.RetrieveSummitMDIData();
						foreach (SummitMDIConfigurationData configurationData in mdiDataList)
						{
							foreach (SummitMDIDataObjectItem mdiItem in configurationData.ConfiguredMDIs)
							{
								if (mdiItem.MdiName != association.Device)
									continue;

								// Locate the physical client that houses the MDI
								string strFtpServerK2 = mdiItem.PhysicalClient;
								// The MDI's physical client is the default FTP server, which stays
								// in place when no SAN or no matching SAN device is found.
								string strFtpServerK2Alternative = "";
								List<string> pCandidates = new List<string>();
								bool foundBackupK2 = false;

								if (null != s_k2Config && !string.IsNullOrEmpty(mdiItem.SanName))
								{
									// See GetFTPServerInfoFromK2ServerName here.
									K2SANList k2SanList = s_k2Config.GetAllSANs();
									foreach (K2SAN k2San in k2SanList)
									{
										if (k2San.Name != mdiItem.SanName)
											continue;

										bool foundPrimaryK2 = false;

										// Collect K2 storage system information.
										K2SANDeviceList k2Devices = s_k2Config.GetSANDevices(k2San.SANUniqueId);
										foreach (K2SANDevice k2SanDevice in k2Devices)
										{
											// We only consider SAN SWR
											if (k2SanDevice.K2DeviceTypeProperty != K2SANDeviceType.SAN)
												continue;

											bool isSWR = false;
											foreach (K2SANConfigSoftwareRole swr in k2SanDevice.SoftwareRoles)
											{
												if (swr.K2SoftwareRoleTypeProperty != K2SANRoleType.SWR)
													continue;

												isSWR = true;
												break;
											}

											if (!isSWR)
												continue;

											// Devices without an iSCSI bridge configuration, and
											// non-primary bridges, become candidates in list
											// order. A primary bridge replaces the server
											// directly.
											if (null == k2SanDevice.DeviceConfig.K2iSCSIBridgeConfigurationProperty)
											{
												pCandidates.Add(k2SanDevice.Name);
												continue;
											}

											if (k2SanDevice.DeviceConfig.K2iSCSIBridgeConfigurationProperty.IsPrimary)
											{
												// Located K2 SAN
												strFtpServerK2 = k2SanDevice.Name;
												foundPrimaryK2 = true;
												continue;
											}

											pCandidates.Add(k2SanDevice.Name);
										}

										// When there is a primary, the first candidate becomes the
										// backup. Without a primary, candidate 0 becomes the
										// server and candidate 1 the backup. For example,
										// candidates {A, B, C} with no primary give server A and
										// backup B, while {A} alone gives server A and no backup.
										if (foundPrimaryK2)
										{
											if (0 >= pCandidates.Count())
												break;
											strFtpServerK2Alternative = pCandidates[0];
											foundBackupK2 = true;
											break;
										}

										if (0 < pCandidates.Count())
										{
											strFtpServerK2 = pCandidates[0];
											foundPrimaryK2 = true;
										}

										if (1 >= pCandidates.Count())
											break;

										strFtpServerK2Alternative = pCandidates[1];
										foundBackupK2 = true;
										break;
									}
								}

								// The two-server constructor is used only when a backup was found.
								// Otherwise only the chosen server is passed.
								if (foundBackupK2)
								{
									// Return proper IALPData
									return new K2LogicalAssetImpl(strFtpServerK2, strFtpServerK2Alternative,
										association.Location, association.AssetID, strPackedData);
								}

								// Return proper IALPData
								return new K2LogicalAssetImpl(strFtpServerK2,
									association.Location, association.AssetID, strPackedData);
							}
						}
					}
				}
			}
		}
		catch
		{
		}

		return new K2AssetImpl(GetServiceAsset(strPackedData), strPackedData, s_objRefLock);
	}

	/// <summary>
	/// Retrieve associated ServicesDataAsset handle from a particular packed data
	/// </summary>
	/// <param name="strPackedData"></param>
	/// <returns></returns>
	private ServicesAsset GetServiceAsset(string strPackedData)
	{
		lock (s_objRefLock)
		{
			// Both a refusal by CanCreateObject and a result that is not a ServicesAsset are
			// reported as ArgumentOutOfRangeException.
			if (!s_factoryAsset.CanCreateObject(strPackedData))
				throw new ArgumentOutOfRangeException();
			ServicesAsset svsAsset = s_factoryAsset.CreateObject(strPackedData) as ServicesAsset;
			if (null == svsAsset)
				throw new ArgumentOutOfRangeException();
			return svsAsset;
		}
	}

	/// <summary>
	/// Retrieve associated SDBPlaceholder handle from a particular packed data
	/// </summary>
	/// <param name="strPackedData"></param>
	/// <returns></returns>
	private SDBPlaceholder GetPlaceholder(string strPackedData)
	{
		lock (s_objRefLock)
		{
			SDBPlaceholder placeholder;
			// This assumes s_sdbClient is set. If the SDB connection failed during Initialize, it
			// throws NullReferenceException, which GetDataFromPackedData turns into null.
			if (!s_sdbClient.GetPlaceholder(strPackedData, out placeholder))
				throw new ArgumentOutOfRangeException();
			return placeholder;
		}
	}

	/// <summary>
	/// Normalize a packed data for ClipMarkerList.
	/// </summary>
	/// <param name="strPackedData">The packed data for ClipMarkerList.</param>
	/// <returns></returns>
	private string NormalizeUriForMarkerList(string strPackedData)
	{
		lock (s_objRefLock)
		{
			Atlas.SoftwareConfiguration.Services.Contracts.MediaFrameCoreData coreData = s_bcdsaData.RetrieveBasecampCoreData();
			URI uri;
			// Packed data without a comma must be a bare GUID, which is turned into a Metadata URI
			// in the core domain. With a comma, the whole string must already parse as a URI. Both
			// forms come out as the same canonical URI string that the ClipMarker data carries.
			if (-1 == strPackedData.IndexOf(','))
			{
				Guid id = new Guid(strPackedData);
				uri = new URI(coreData.Domain, "Metadata", "", id.ToString(), s_regtypeMetadata);
			}
			else
			{
				// We don't really need PackedData to include this, but this is required to be
				// compatible with the normalized data in ClipMarker anyway.
				if (!URI.TryParse(strPackedData, out uri))
					throw new ArgumentException();
			}
			return uri.ToString();
		}
	}

	/// <summary>
	/// Get the MarkerList
	/// </summary>
	/// <param name="strPackedData"></param>
	/// <returns></returns>
	private MarkerListInfo GetMarkerList(string strPackedData)
	{
		lock (s_objRefLock)
		{
			Atlas.SoftwareConfiguration.Services.Contracts.MediaFrameCoreData coreData = s_bcdsaData.RetrieveBasecampCoreData();
			URI uri;
			if (!URI.TryParse(strPackedData, out uri))
				throw new ArgumentException();

			using (AssetSal assetSal = new AssetSal(coreData.CoreHostname, 80, true))
			{
				MarkerList markerList = assetSal.GetMarkersInAsset(uri, s_strMarkerQuery);
				AssociationList associations = assetSal.GetAssociationInAsset(uri);
				string strProxyPath = null;
				// Only the first association with the proxy registered type supplies the proxy
				// path. Without one, the path stays null.
				foreach (Association association in associations)
				{
					if (s_regtypeProxy != association.RegisteredType)
						continue;
					strProxyPath = MarkerListInfo.ConvertProxyUriToPath(association);
					break;
				}
				return new MarkerListInfo(markerList, strProxyPath);
			}
		}
	}

	/// <summary>
	/// Get the Marker data of this Asset
	/// </summary>
	/// <param name="strPackedData"></param>
	/// <param name="strClipUri"></param>
	/// <param name="strProxyPath"></param>
	/// <returns></returns>
	private Marker GetMarker(string strPackedData, out string strClipUri, out string strProxyPath)
	{
		lock (s_objRefLock)
		{
			// We simply call GetMarkersInAsset, which really is a call to a stored procedure to retrieve multiple markers,
			// that only the 1st one in the list is actually retrieved.
			string[] strArray = strPackedData.Split(new char[] { ',' }, 2);
			URI uri;
			if (2 > strArray.Length || !URI.TryParse(strArray[1], out uri))
				throw new ArgumentException();

			Atlas.SoftwareConfiguration.Services.Contracts.MediaFrameCoreData coreData = s_bcdsaData.RetrieveBasecampCoreData();
			using (AssetSal assetSal = new AssetSal(coreData.CoreHostname, 80, true))
			{
				strClipUri = strArray[1];
				// A GUID field that is not empty but malformed throws FormatException from the
				// Guid constructor.
				Marker marker = string.IsNullOrEmpty(strArray[0]) ? null : assetSal.GetMarkerInAsset(uri, new Guid(strArray[0]), s_strMarkerQuery);
				AssociationList associations = assetSal.GetAssociationInAsset(uri);
				strProxyPath = null;
				foreach (Association association in associations)
				{
					if (s_regtypeProxy != association.RegisteredType)
						continue;
					strProxyPath = MarkerListInfo.ConvertProxyUriToPath(association);
					break;
				}
				return marker;
			}
		}
	}

	/// <summary>
	/// Create an event watcher of clip markers.
	/// </summary>
	/// <param name="strPackedData">For the sake of symmetry, the event watcher actually has no packed data. It merely uses the existing instance from cache.</param>
	/// <returns></returns>
	private IALPClipMarkerList GetClipMarkerWatcher(string strPackedData)
	{
		string strHostName;
		// Only the hostname is read under the lock. The watcher is constructed outside it, though
		// it receives the same lock object.
		lock (s_objRefLock)
		{
			Atlas.SoftwareConfiguration.Services.Contracts.MediaFrameCoreData coreData = s_bcdsaData.RetrieveBasecampCoreData();
			strHostName = coreData.CoreHostname;
		}
		return new ALPClipMarkerWatcherImpl(strHostName, s_objRefLock);
	}

	/// <summary>
	/// Get the VidAudioSetting configuration data.
	/// </summary>
	/// <returns>Copy of the configuration data</returns>
	private VidAudioSettingConfigurationData GetConfigData()
	{
		lock (s_objRefLock)
		{
			return s_gdsaData.RetrieveVidAudioSettingData();
		}
	}

	/// <summary>
	/// The authorizer for a matched Service Asset interface itself authorization routine.
	/// </summary>
	/// <param name="idItem">A GUID/PackedData pair for identification</param>
	/// <param name="guidType">The GUID for the type as registered to CTM</param>
	/// <returns></returns>
	private bool ServiceAssetAuthorizer(KeyValuePair<Guid, string> idItem, Guid guidType)
	{
		// The type GUID must match and the packed data must name an Asset. The SDB authorizer
		// below checks only the GUID.
		if (idItem.Key != guidType)
			return false;
		ServicesMediaObjectId id = new ServicesMediaObjectId(idItem.Value);
		return ("Asset" == id.ItemType);
	}

	/// <summary>
	/// The authorizer for SDBPlaceholdr interface itself authorization routine.
	/// </summary>
	/// <param name="idItem">A GUID/PackedData pair for identification</param>
	/// <param name="guidType">The GUID for the type as registered to CTM</param>
	/// <returns></returns>
	private bool SDBPlaceholderAuthorizer(KeyValuePair<Guid, string> idItem, Guid guidType)
	{
		return (idItem.Key == guidType);
	}

	/// <summary>
	/// Initialize or re-initialize the factory.
	/// </summary>
	/// <param name="factory">
	/// This is passed in only when something weird has happened, for example,
	/// Knowing that if the factory has been disconnected when initialization
	/// is invoked and the factory hasn't been destroyed at the time of
	/// re-initialization request.
	/// or access violation is about to happen.
	/// </param>
	private static void Initialize(ALPEdiusShareFactory factory)
	{
		lock (s_objCreationLock)
		{
			// This flag is set first, so that there is one time initialization
			// and one time cleanup only.
			factory.m_bInitialized = true;

			bool configAlreadyLoaded = false;
			bool serviceAlreadyLoaded = false;
			bool dataAlreadyLoaded = false;
			bool bcsAlreadyLoaded = false;
			bool k2AlreadyLoaded = false;
			bool ediusConfigAlreadyLoaded = false;

			// The first factory instance in the process does the full load. Each later instance
			// only reloads the shared statics that are still null, because an earlier attempt may
			// have failed part way. s_nInstanceCount counts live instances and is decremented in
			// Cleanup.
			if (0 < s_nInstanceCount++)
			{
				// Some servers may have failed to load before, so just check
				// what has already been loaded here.
				lock (s_objRefLock)
				{
					if (null != s_configData)
						configAlreadyLoaded = true;
					if (null != s_factoryAsset)
						serviceAlreadyLoaded = true;
					if (null != s_gdsaData)
						dataAlreadyLoaded = true;
					if (null != s_bcdsaData)
						bcsAlreadyLoaded = true;
					if (null != s_k2Config)
						k2AlreadyLoaded = true;
					if (null != s_ediusConfig)
						ediusConfigAlreadyLoaded = true;
				}
			}

			if (!serviceAlreadyLoaded)
			{
				// We need to create a ALPluginFactory instance which can be used to create SDBClient.
				// We need to create a ServicesAssetFactory instance which can be used to resolve SDBPlaceholder packed data.
				try
				{
					ALPluginFactory factoryAurora = new ALPluginFactory();
					ServicesAssetFactory factoryAsset = new ServicesAssetFactory();
					lock (s_objRefLock)
					{
						s_factoryAurora = factoryAurora;
						s_factoryAsset = factoryAsset;
					}
				}
				catch
				{
				}
			}

			if (!configAlreadyLoaded)
			{
				try
				{
					// Each client connects independently, and a failed connection leaves that
					// client null rather than aborting the other. UpdatePlaceholder therefore
					// treats a null s_sdbClient as "not updated" instead of throwing.
					PlayoutConfigData configData = GetSettings();
					if (null != configData)
					{
						SDBClient sdbClient = new SDBClient();
						XMOSClient xmosClient = new XMOSClient();
						try
						{
							sdbClient.Connect(configData.DatabaseServer, configData.DatabasePorts,
								configData.BackupDatabaseServer, configData.BackupDatabasePorts);
						}
						catch
						{
							sdbClient = null;
						}
						try
						{
							xmosClient.Connect(configData.XMOSServer, configData.XMOSPorts);
						}
						catch
						{
							xmosClient = null;
						}
						// The clients and config are published together under s_objRefLock so
						// readers never see a half-updated set. If GetSettings returns null,
						// s_configData stays null and the next instance tries again.
						lock (s_objRefLock)
						{
							// Data objects may become zombie after Disconnect
							// so we will have to retrieve this data later
							s_sdbClient = sdbClient;
							s_xmosClient = xmosClient;
							s_configData = configData;
						}
					}
				}
				catch
				{
				}
			}

			if (!dataAlreadyLoaded)
			{
				try
				{
					// Atlas.SoftwareConfiguration.Services.GeneralDataStoreService
					s_gdsaData = new Atlas.SoftwareConfiguration.Services.GeneralDataStoreService.GeneralDataStoreServiceAgent();
				}
				catch
				{
				}
			}

			if (!bcsAlreadyLoaded)
			{
				try
				{
					// Atlas.SoftwareConfiguration.Services.BasecampDataStoreService
					s_bcdsaData = new Atlas.SoftwareConfiguration.Services.BasecampDataStoreService.BasecampDataStoreServiceAgent();
				}
				catch
				{
				}
			}

			if (!k2AlreadyLoaded)
			{
				try
				{
					// Atlas.SoftwareConfiguration.Services.K2ConfigService
					s_k2Config = new Atlas.SoftwareConfiguration.Services.K2ConfigService.K2ConfigServiceAgent();
				}
				catch
				{
				}
			}

			if (!ediusConfigAlreadyLoaded)
			{
				try
				{
					s_ediusConfig = new EdiusConfigFromStratusCP();
				}
				catch
				{
					s_ediusConfig = null;
				}
			}
		}
	}

	/// <summary>
	/// Cleanup the factory.
	/// </summary>
	/// <param name="factory">
	/// This is passed in only when something weird has happened, for example,
	/// Servers have been unplugged and the plug-in refuses to disconnect.
	/// </param>
	/// <returns></returns>
	private static bool Cleanup(ALPEdiusShareFactory factory)
	{
		lock (s_objCreationLock)
		{
			if (!factory.m_bInitialized)
				return false;
			factory.m_bInitialized = false;
			// Only the last instance to be released tears down the shared statics. Earlier
			// releases return false, so Dispose skips the forced collection.
			if (0 < s_nInstanceCount)
				if (0 < --s_nInstanceCount)
					return false;
			// The clients are copied out and the statics cleared under s_objRefLock. Disconnect
			// then runs outside that lock, so a slow or failing Disconnect never blocks readers of
			// the other statics.
			SDBClient sdbClient = null;
			XMOSClient xmosClient = null;
			lock (s_objRefLock)
			{
				sdbClient = s_sdbClient;
				xmosClient = s_xmosClient;
				s_configData = null;
				s_sdbClient = null;
				s_xmosClient = null;
				s_factoryAurora = null;
				s_factoryAsset = null;
				s_gdsaData = null;
				s_bcdsaData = null;
				s_k2Config = null;
				s_ediusConfig = null;
			}
			try
			{ if (null != sdbClient) sdbClient.Disconnect(); } catch {}
			try
			{ if (null != xmosClient) xmosClient.Disconnect(); } catch {}
		}
		return true;
	}

	/// <summary>
	/// Retrieve PlayoutConfigData to where it is last stored...
	/// </summary>
	/// <param name="strPath"></param>
	/// <returns></returns>
	private static PlayoutConfigData RetrievePlayoutConfigData(string strPath)
	{
		PlayoutConfigData ret = null;
		// A missing or unreadable file gives null, never an exception.
		if (File.Exists(strPath))
		{
			try
			{
				ret = ServiceModelEx.DataContractReaderWriter.ReadFile<PlayoutConfigData>(strPath);
			}
			catch
			{
				ret = null;
			}
		}
		return ret;
	}

	/// <summary>
	/// Retrieve PlayouxtConfigData (as the name named suggested ONLY FOR PLAYOUT)
	/// as saved locally, either by whatever version of software...
	/// </summary>
	/// <returns></returns>
	private static Atlas.SoftwareConfiguration.Services.Contracts.PlayoutConfigData GetSettings()
	{
		PlayoutConfigData pPlayoutConfigData = null;
		// This is where the playout setting is saved
		// under any minor version or revision...
		string strPlayoutConfigDataFile = "PlayoutConfigData.xml";
		string strConfigPath = Environment.GetFolderPath(
			Environment.SpecialFolder.CommonApplicationData) + "\\IxmeZo\\PlayoutPluginConfiguration";
		string strFullFilePath = string.Format("{0}\\{1}", strConfigPath, strPlayoutConfigDataFile);
		try
		{
			// Always try to retrieve the latest settings...
			Atlas.SoftwareConfiguration.Services.PlayoutDataStoreService.IPlayoutDataStoreServiceAgent pPlayoutUtil =
				new Atlas.SoftwareConfiguration.Services.PlayoutDataStoreService.PlayoutDataStoreServiceAgent();
			// The service copy is preferred, and the local file is used when the service returns
			// null or throws. The result can still be null when neither source has data.
			pPlayoutConfigData = pPlayoutUtil.RetrievePlayoutSettingData();
			if (null == pPlayoutConfigData)
				pPlayoutConfigData = RetrievePlayoutConfigData(strFullFilePath);
			return pPlayoutConfigData;
		}
		catch
		{
			if (null == pPlayoutConfigData)
				pPlayoutConfigData = RetrievePlayoutConfigData(strFullFilePath);
			return pPlayoutConfigData;
		}
	}
	#region IALPEdiusShareFactory Members

	public IAssetInformation CreateAssetInformation( string serverName, string assetUri )
	{
		return new FactoryAssetInformation().Create(serverName, assetUri);
	}

	public string DecodeSTRATUSLoginPassword( string encryptedString )
	{
		string privateKey = "<RSAKeyValue><Modulus>gwQXEIMfJSZRMkHQN2rPx/FWdu6DRJ14CrXuJDYsfIWtJ+DT5PMLPXg5asO+yS7JBpErShZHbXj/AREdb8sa5SCcVHU5QYCxg/mq6D3T21seCn2zxDHOV5EkggePDUVIiZQEktYBCF8wBaM8EwkAIEmpcWjfv3uHYPSmiGpHG30=</Modulus><Exponent>AQAB</Exponent><P>oc9JcaFGjZW8SzDRy/h+s55RrwIEZ6jvjMHPB0MZIe8j+tTK4zpNE3vPzh+I0fbMLLNupkX1YIMAOPxWiICIcQ==</P><Q>z0fz8UYoo9tbOBpupj2KAcvxS9POE9vZWh3IWPN1iXaP7WF1o6TDvtS1t8pLs0MJIj/8IGTHmGn5aHrhD1vpzQ==</Q><DP>jU4IRUMh6eMpXEB19jo764AGtV59mkjdaX6W3TCrcgb01Mefpm/zf2BQSSEgyrtL8n1/05SkhHPibeFvcCVPAQ==</DP><DQ>fH6Y03bx/chH92BYyNv5Qa7+FC74fRD0cJ2msVY4aAGf3FFG2KyjLMCRC/wij15Z5ApOIh6lirNLqybyeckYmQ==</DQ><InverseQ>bshntxLVj5BhvsaBqFSnd+iXmNq0Tvl7SKlfmEaqa0KLiVnFUQHHVK7ckyDhyM0/0N7FBMz8fieKD/QkD8xOmg==</InverseQ><D>BbSZ5IgxRQbkJlIjZSZrogNqhodghA5vedfuZPlO+qU/oyrxT1keNjEUHwgjONOmwXh08CcEOUo5oKxEIegwZZXxL84GbigxYAfPppkBaHj62UdjrvEHRwU3NxjOi8Tb0f5HX+I+Um96FDQyrrJCYmWEo8lQkalqW/GNb/GZ34E=</D></RSAKeyValue>";
		return EncryptionHelper.DecryptString( encryptedString, privateKey );
	}

	public string EncodeSTRATUSLoginPassword( string nonEncryptedString )
	{
		string publicKey = "<RSAKeyValue><Modulus>gwQXEIMfJSZRMkHQN2rPx/FWdu6DRJ14CrXuJDYsfIWtJ+DT5PMLPXg5asO+yS7JBpErShZHbXj/AREdb8sa5SCcVHU5QYCxg/mq6D3T21seCn2zxDHOV5EkggePDUVIiZQEktYBCF8wBaM8EwkAIEmpcWjfv3uHYPSmiGpHG30=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		return EncryptionHelper.EncryptString( nonEncryptedString, publicKey );
	}

	public string GetFTPServerInfoFromK2ServerName( string serverNameK2 )
	{
		// Prepare the subsequent common infrastructure...
		MediaFrameCoreData coreData = s_bcdsaData.RetrieveBasecampCoreData();
		string coreHostname = coreData.CoreHostname;
		string strServerInfoName = "";
		string strUserNameFtpClient = "";
		string strPasswordFtpClient = "";

		FtpServerLocation ftpLocation = new FtpServerLocation();


		ResourceAllocationSal resourceAllocation = new ResourceAllocationSal( coreHostname );

		// A local FTP allocation is tried first. Any failure there, including a missing "Server"
		// property, falls back to the remote storage list, matched case-insensitively on either
		// the physical client or the transfer server name.
		try
		{
			string strSearchAttribute = "ServerName="+serverNameK2;

			SystemResource resource = resourceAllocation.AllocateResource( SystemResourceCategory.Service, SystemResourceType.FtpServer, strSearchAttribute );
			// Once we allocate it, just assume it is going to work.
			strServerInfoName = (string) resource.Properties[ "Server" ];

			ftpLocation.type = FtpServerLocation.ServerType.Local;
		}
		catch
		{
			K2RemoteStorageConfigServiceAgent svc = new K2RemoteStorageConfigServiceAgent( coreHostname );
			K2RemoteStorageDataList remoteStorageDataList = svc.RetrieveK2RemoteStorageConfiguration();

			bool found = false;
			foreach( K2RemoteStorageData remoteStorageData in remoteStorageDataList )
			{
				if( String.Compare( remoteStorageData.PhysicalClient, serverNameK2, /*ignoreCase*/true ) == 0 ||
					String.Compare( remoteStorageData.TransferTarget.ServerName, serverNameK2, true ) == 0 )
				{
					strServerInfoName = remoteStorageData.TransferTarget.ServerName;
					strUserNameFtpClient = remoteStorageData.TransferTarget.UserName;
					strPasswordFtpClient = remoteStorageData.TransferTarget.Password;

					ftpLocation.type = FtpServerLocation.ServerType.Remote;

					found = true;
					break;
				}
			}

			if( !found )
			{
				throw new Exception();
			}

		}

		// An empty server name is rejected even after a successful allocation or match.
		if (strServerInfoName == "")
		{
			throw new Exception();
		}

		string strPrefix;
		// A local server always uses the "movie" user with no password. A remote server must
		// supply a user name.
		if (ftpLocation.type == FtpServerLocation.ServerType.Local)
		{
			strPrefix = "lftp://";
			strUserNameFtpClient = "movie";
			strPasswordFtpClient = "";
		}
		else if (ftpLocation.type == FtpServerLocation.ServerType.Remote)
		{
			strPrefix = "rftp://";
			if (strUserNameFtpClient == "")
			{
				throw new Exception();
			}
		}
		else
		{
			throw new Exception();
		}

		// Format the information into combined atlas directory
		string strAtlasURL = string.Format("{0}{1}{2}{3}@{4}/", strPrefix,
			strUserNameFtpClient, (strPasswordFtpClient != "" ? ":" : ""), strPasswordFtpClient, strServerInfoName);

		return strAtlasURL;
	}

    /// <summary>
    /// Returns the "Default Project Location", a copy the EDIUS Project Property setting, available since: EDIUS Pro 8.31, Neo2 Pro 8.1
	/// To be called soon after add reference to this library
    /// </summary>
    /// <returns></returns>
    public string GetDefaultProjectLocation()
    {
        // The string getters throw when the EDIUS config could not be loaded. The integer getters
        // below return -1 instead.
        if ( s_ediusConfig == null )
    	{
			throw new Exception();
    	}
    	return s_ediusConfig.projectLocation;
    }
    
    /// <summary>
    /// "Start Timecode" is used to control the timecode start of the current project,
    /// available since: EDIUS Pro 8.31, Neo2 Pro 8.1
	/// To be called soon after add reference to this library
    /// </summary>
    /// <returns></returns>
    public string GetStartTimecode()
    {
   		if ( s_ediusConfig == null )
    	{
			throw new Exception();
    	}
    	return s_ediusConfig.startTimeCode;
    }

	/// <summary>
	/// A new business rule for STRATUS EDIUS
	/// </summary>
	/// <returns></returns>
	public int GetVideoTracks()
	{
        if ( s_ediusConfig == null )
    	{
    		return -1;
    	}
    	return s_ediusConfig.videoTracks;
	}

	/// <summary>
	/// A new business rule for STRATUS EDIUS
	/// </summary>
	/// <returns></returns>
	public int GetAudioTracks()
	{
        if ( s_ediusConfig == null )
    	{
    		return -1;
    	}
    	return s_ediusConfig.audioTracks;
	}

	/// <summary>
	/// A new business rule for STRATUS EDIUS
	/// </summary>
	/// <returns></returns>
	public int GetTitleTracks()
	{
        if ( s_ediusConfig == null )
    	{
    		return -1;
    	}
    	return s_ediusConfig.titleTracks;
	}
    
	/// <summary>
	/// A new business rule for STRATUS EDIUS
	/// </summary>
	/// <returns></returns>
	public int GetOverscanSize()
	{
        if ( s_ediusConfig == null )
    	{
    		return -1;
    	}
    	return s_ediusConfig.overScanSize;
	}
    
	/// <summary>
	/// A new business rule for STRATUS EDIUS
	/// </summary>
	/// <returns></returns>
	public string GetXREServerName()
	{
        if ( s_ediusConfig == null )
    	{
			throw new Exception();
    	}
    	return s_ediusConfig.xreServerName;
	}
    
	/// <summary>
	/// A new business rule for STRATUS EDIUS
	/// </summary>
	/// <returns></returns>
	public int GetXREServerPort()
	{
        if ( s_ediusConfig == null )
    	{
    		return -1;
    	}
    	return s_ediusConfig.xreServerPort;
	}

	#endregion

	/// <summary>
	/// The number of live instances.
	/// </summary>
	private static int s_nInstanceCount = 0;

	/// <summary>
	/// The locking object.
	/// </summary>
	private static object s_objCreationLock = new object();
	private bool m_bInitialized;
	private static object s_objRefLock = new object();

	/// <summary>
	/// Useful registered types...
	/// </summary>
	internal static readonly RegisteredType s_regtypeSummit = new RegisteredType("video", "asset.summit");
	internal static readonly RegisteredType s_regtypeMetadata = new RegisteredType("metadata", "MediaFrame");
	internal static readonly RegisteredType s_regtypeProxy = new RegisteredType("video", "proxy.mp4");
	/// <summary>
	/// Field list passed to the marker queries in GetMarkerList and GetMarker.
	/// </summary>
	private static string s_strMarkerQuery = "In+Out+Name+Description+Keywords+Rating+Creator+Created+Modified+PrimaryAngle";

	/// <summary>
	/// The <see cref="ServicesAssetFactory"/> reference.
	/// </summary>
	private static ServicesAssetFactory s_factoryAsset = null;

	/// <summary>
	/// The <see cref="ALPluginFactory"/> reference.
	/// </summary>
	private static ALPluginFactory s_factoryAurora = null;

	/// <summary>
	/// The <see cref="PlayoutConfigData"/> reference.
	/// </summary>
	private static PlayoutConfigData s_configData = null;

	/// <summary>
	/// The <see cref="GeneralDataStoreServiceAgent"/> reference.
	/// </summary>
	private static GeneralDataStoreServiceAgent s_gdsaData = null;

	/// <summary>
	/// The <see cref="SDBClient"/> reference.
	/// </summary>
	private static SDBClient s_sdbClient = null;

	/// <summary>
	/// The <see cref="XMOSClient"/> reference.
	/// </summary>
	private static XMOSClient s_xmosClient = null;

	/// <summary>
	/// The <see cref="BasecampDataStoreServiceAgent"/> reference.
	/// </summary>
	private static IBasecampDataStoreServiceAgent s_bcdsaData = null;

	/// <summary>
	/// The <see cref="K2ConfigServiceAgent"/> reference.
	/// </summary>
	private static IK2ConfigServiceAgent s_k2Config = null;

	private static EdiusConfigFromStratusCP s_ediusConfig = null;
	private class FtpServerLocation
	{
		public enum ServerType
		{
			Undefined,
			Local,
			Remote,
		}

		public FtpServerLocation()
		{
			type = ServerType.Undefined;
		}
		public ServerType type { get; set; }
	}

}
}
