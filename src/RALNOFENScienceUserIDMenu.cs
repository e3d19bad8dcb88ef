/*
 * Lists study participants as selectable buttons and carries a chosen or newly created participant
 * into the study protocol. Each time the panel gains focus it rebuilds the button list and creates
 * an Admin account if none exists; clicking a button toggles a single highlighted selection, which
 * enables the start button. Starting an existing user and creating one from server data follow the
 * same sequence: log in, run PrepareProtocol, then LoadUser. LoadUser either launches at once or
 * first downloads batteries, assessments and stimulus modules in three stages. Launch offers to
 * resume a partly completed session before calling StartStudy.
 */
using RALNOFEN.IO;
using RALNOFEN.MonoUtility;
using RALNOFEN.Study;
using RALNOFEN.UI.CI.Dialogs;
using RALNOFEN.UI.Dialogs;
using RALNOFEN.UI.Panels;
using RALNOFEN.Users;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Key = Study.RALNOFENScience;
using UnityEngine;
using UnityEngine.UI;

public class RALNOFENScienceUserIDMenu : ModePanel {
	[UnityEngine.Header("UserID Menu Elements")]
	[UnityEngine.SerializeField] private GameObject userButtonPanel = null;
	[UnityEngine.SerializeField] private Button createNewUserButton = null;
	[UnityEngine.SerializeField] private Button startButton = null;
	[UnityEngine.SerializeField] private GameObject deviceUnlockedText = null;
	[UnityEngine.SerializeField] private StatusPanel statusPanel = null;

	[UnityEngine.Header("Prefabs")]
	[UnityEngine.SerializeField] private GameObject userButtonTemplate = null;
	[UnityEngine.SerializeField] private GameObject userEntrySeparatorTemplate = null;

	/// <summary>
	/// The highlighted user button, or null when nothing is selected; UpdateUI enables the start
	/// button only while this is non-null, and FocusLost clears it.
	/// </summary>
	private OnlineUserButton selectedUserButton = null;

	/// <summary>
	/// Written by the error callbacks of every download stage and read into the exception messages
	/// those stages throw.
	/// </summary>
	private string lastErrorMessage = "";


	/// <summary>
	/// Listeners are added once per component lifetime, so FocusAcquired can run any number of
	/// times without stacking duplicate handlers.
	/// </summary>
	private void Awake()
	{
		createNewUserButton.onClick.AddListener(CreateUserButtonPressed);
		startButton.onClick.AddListener(StartButtonPressed);
	}

	public override void FocusAcquired()
	{
		// Clears the previous buttons and separators so repeated focus does not duplicate the
		// list.
		foreach (Transform child in userButtonPanel.transform)
		{
			Destroy(child.gameObject);
		}

		//Ensure the Admin Account exists, so that the Admin User will
		//always be available.
		if (!PlayerData.GetUserNames().Contains("Admin"))
		{
			PlayerData.AddUser("Admin");
			// The new Admin record is loaded through Deserialize before the flag is set, then
			// written back with Serialize so the AdminAccess value persists.
			UserData adminData = new UserData("Admin");
			adminData.Deserialize();
			adminData.SetBool("AdminAccess", true);
			adminData.Serialize();
		}

		//Create the sorted User Data for User Button initialization
		var sortedUserData = PlayerData.GetAllUserData()
		.Where(x => x.UserName != "Admin")
		.OrderBy(x => Key.GetStudyFinished(x))
		.ThenBy(x => Key.GetLockoutRelease(x));

		//Create User buttons for each entry
		foreach (UserData userData in sortedUserData)
		{
			// Admin entries are skipped, so the Admin account never gets a button even though it
			// always exists.
			if (userData.UserName == "Admin")
				continue;

			GameObject button = Instantiate(userButtonTemplate);
			button.transform.SetParent(userButtonPanel.transform, false);
			// Passing UpdateSelectedUserButton as the callback routes every click on this button
			// into the single-selection logic below.
			button.GetComponent<OnlineUserButton>().Initialize(userData, UpdateSelectedUserButton);

			// A separator is appended after every button, including the last one.
			GameObject separator = Instantiate(userEntrySeparatorTemplate);
			separator.transform.SetParent(userButtonPanel.transform, false);
		}


		UpdateUI();
	}

	public override void FocusLost()
	{
		selectedUserButton = null;
	}

	/// <summary>
	/// Toggles the selection. Example: with A selected, clicking A unhighlights it and leaves
	/// nothing selected; clicking B instead unhighlights A and highlights B. Either way the start
	/// button state is refreshed.
	/// </summary>
	private void UpdateSelectedUserButton(OnlineUserButton newSelectedButton)
	{
		if (selectedUserButton != null)
			selectedUserButton.SetHighlighted(false);

		if (selectedUserButton == newSelectedButton)
		{
			newSelectedButton = null;
		}

		selectedUserButton = newSelectedButton;

		if (selectedUserButton != null)
			selectedUserButton.SetHighlighted(true);

		UpdateUI();
	}

	/// <summary>
	/// Public hook for lock changes; it only refreshes the unlocked label and the start button.
	/// </summary>
	public void LockStateChanged()
	{
		UpdateUI();
	}


	private void CreateUserButtonPressed()
	{
		// AddServerUser runs as the completion callback and returns whether creation succeeded.
		CreateUserMenu.OnlineOnly(statusPanel, RALNOFENServer.GameName, AddServerUser);
	}

	/// <summary>
	/// Reads bucket, uploadDirectory, loggingName and condition from the server response. It then
	/// adds and logs in the user, writes the optional protocol file, applies the condition values
	/// and study keys, saves, prepares the protocol, records the session count, and loads the user.
	/// </summary>
	private bool AddServerUser(string newName, LightJson.JsonObject serverData)
	{
		string organization = (string)serverData["bucket"];
		string study = (string)serverData["uploadDirectory"];

		string logging = (string)serverData["loggingName"];

		// The condition field holds JSON text rather than an object, so it is parsed here, before
		// the user is added.
		var condition = (LightJson.JsonObject)LightJson.Serialization.JsonReader.Parse((string)serverData["condition"]);

		//Add user and log in (this clears logs from previous session)
		if (!PlayerData.AddUser(newName, logging) || !PlayerData.LogIn(newName, LogManager.ClearAllLogs))
		{
			// AddUser and LogIn short-circuit, so LogIn runs only if AddUser succeeded; the status
			// panel is hidden so the error modal is not obscured.
			statusPanel.gameObject.SetActive(false);
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "User Creation Error", $"Failed to create user {newName}.\n\nUser already exists. Please select user <color=#66ff00>{newName}</color> from the list of available users.\n\nIf you have any questions, please contact <color=yellow>support@study-team.example</color>");
			return false;
		}

		//Write protocol document to file
		if (serverData.ContainsKey("protocol") && !string.IsNullOrEmpty((string)serverData["protocol"]))
		{
			// The protocol file is named after the new user in the Protocols data folder.
			string protocolPath = DataManagement.PathForDataFile("Protocols", newName + ".json", true);
			bool fileWritten = FileWriter.WriteJson(protocolPath, () => (LightJson.JsonObject)LightJson.Serialization.JsonReader.Parse((string)serverData["protocol"]));
			if (!fileWritten)
			{
				// Deletes the just-added user's data so a failed protocol write does not leave the
				// account behind.
				PlayerData.DeleteUserData(newName);
				ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "User Creation Error", $"Failed to create {protocolPath}");

				return false;
			}
			else
			{
				// PrepareProtocol reads Key.ProtocolSet, so pointing it at the user name makes the
				// written file the one that loads.
				Key.ProtocolSet = newName;
			}
		}

		// Each key/value pair from the server condition is copied into the player data after
		// login.
		foreach (var kvp in condition)
		{
			PlayerData.SetJsonValue(kvp.Key, kvp.Value);
		}

		Key.PushLogs = true;

		Key.Organization = organization;
		Key.Study = study;

		// Saved before PrepareProtocol so the study settings persist even if protocol preparation
		// fails.
		PlayerData.Save();

		if (!PrepareProtocol(newName))
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Load Failed", $"Unable to load protocol for user {newName}");
			return false;
		}

		// Read only after PrepareProtocol has returned true, then saved a second time to store the
		// count.
		Key.SessionCount = ProtocolManager.currentProtocol.sessions.Count;
		PlayerData.Save();

		LoadUser(newName);
		return true;
	}

	/// <summary>
	/// Declared async void, so callers do not wait for it. The three stages run in order. A failure
	/// at any stage shows a modal, hides the panel and logs the user out without calling the
	/// callback. Only full success sets AllDownloaded and invokes the callback.
	/// </summary>
	private async void DownloadRequirements(System.Action callback)
	{
		statusPanel.gameObject.SetActive(true);

		// Every stage below reads ProtocolManager.currentProtocol, so a missing protocol stops the
		// sequence before anything is downloaded.
		if (ProtocolManager.currentProtocol == null)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Download Error", $"No protocol was loaded");
			Debug.LogError("Battery Download Error: No protocol was loaded");

			statusPanel.gameObject.SetActive(false);
			PlayerData.LogOut();

			return;
		}

		statusPanel.Title = "Downloading";

		statusPanel.Status = "Stage 1/3:\nAcquiring Batteries";
		try
		{
			await DownloadBatteries();
		}
		catch (Exception error)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Download Error", error.Message);
			Debug.LogError($"Battery Download Error: {error.Message}");

			statusPanel.gameObject.SetActive(false);
			PlayerData.LogOut();


			return;
		}

		statusPanel.Status = "Stage 2/3:\nAcquiring Assessments";
		try
		{
			await DownloadAssessments();
		}
		catch (Exception error)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Download Error", error.Message);
			Debug.LogError($"Assessment Download Error: {error.Message}");

			statusPanel.gameObject.SetActive(false);
			PlayerData.LogOut();

			return;
		}

		statusPanel.Status = "Stage 3/3:\nDownloading Stimuli";
		try
		{
			// A Progress created here posts its reports through the synchronization context
			// captured at construction, so UpdateDownloadStatus is called on that context rather
			// than on the download's continuation.
			System.IProgress<string> progress = new System.Progress<string>(UpdateDownloadStatus);
			await DownloadStimuli(progress);

		}
		catch (Exception error)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Download Error", error.Message);
			Debug.LogError($"Stimulus Download Error: {error.Message}");

			statusPanel.gameObject.SetActive(false);
			PlayerData.LogOut();

			return;
		}

		// Mark as finished so next time this user logs in, there won't need to be a second dialog prompt for download.
		Key.AllDownloaded = true;

		statusPanel.gameObject.SetActive(false);

		callback?.Invoke();
	}

	private void UpdateDownloadStatus(string progress)
	{
		statusPanel.Status = $"Stage 3/3:\nDownloading Stimuli\n{progress}";
	}

	/// <summary>
	/// Fetches missing battery files in repeated passes. Each pass expands the sub-batteries of
	/// batteries already present and collects the missing names. It downloads them, waits, and
	/// deserializes the files so their own sub-batteries show up in the next pass. Example: pass
	/// one fetches X; X lists Y, which is absent, so pass two fetches Y; pass three finds nothing
	/// missing and returns.
	/// </summary>
	private async Task DownloadBatteries()
	{
		Protocol protocol = ProtocolManager.currentProtocol;

		// Grouping by session id and then by element id keeps only the first of each, so repeated
		// sessions or elements contribute a battery name once.
		var batteries = new HashSet<string>(
			protocol.sessions
			.GroupBy(x => x.id)
			.Select(x => x.First().Session.sessionElements)
			.SelectMany(x => x)
			.GroupBy(x => x.id)
			.Select(x => x.First().Element)
			.OfType<Study.BatterySessionElement>()
			.Select(x => x.batteryName));

		int erroredAttempts = 0;

		if (batteries.Count == 0) return;

		while (erroredAttempts <= 5)
		{
			bool activeDownloads = false;

			// The queue is rebuilt from batteries each pass, and that set now also holds the
			// sub-batteries found earlier.
			Queue<string> batteryQueue = new Queue<string>(batteries);
			HashSet<string> downloadList = new HashSet<string>();

			//Expand the contents of the super battery into the subbatteries
			while (batteryQueue.Count > 0)
			{
				var current = batteryQueue.Dequeue();

				if (Serialization.BatterySerialization.HasBattery(current) == false)
				{
					downloadList.Add(current);
					continue;
				}

				foreach (var subbattery in Serialization.BatterySerialization.GetSubBatteries(current))
				{
					// HashSet.Add returns false for a known name, so each sub-battery is queued at
					// most once and a cycle of sub-batteries cannot loop forever.
					if (batteries.Add(subbattery))
						batteryQueue.Enqueue(subbattery);
				}
			}

			if (downloadList.Count > 0)
			{
				activeDownloads = true;
				Serialization.BatterySerialization.DownloadBatteries(
					downloadList.Select(x => Serialization.BatterySerialization.GetSanitizedBatteryFilename(x)), () =>
					{
						activeDownloads = false;
					},
					(code, error) =>
					{
						activeDownloads = false;
						lastErrorMessage = error;
						// Each error increments the count read by the while condition; once it
						// exceeds 5 the loop ends and the final exception is thrown.
						++erroredAttempts;
					});


				// Polls every 200 ms until a callback clears the flag, capped at 300 polls (60,000
				// ms).
				for (var cumulativeWait = 0; activeDownloads && cumulativeWait < 60_000; cumulativeWait += 200)
					await Task.Delay(200);

				// Runs before the timeout check, so whatever did arrive is deserialized even when
				// the method then throws.
				Serialization.BatterySerialization.DeserializeAll();

				if (activeDownloads)
					throw new Exception("Battery Downloads failed to finish within a minute");
			}

			else
			{
				return;
			}
		}


		throw new Exception($"Downloads failed to finish without errors over {erroredAttempts} attempts. Last Error:\n{lastErrorMessage}");
	}

	/// <summary>
	/// Uses the same battery collection as DownloadBatteries, but every battery must now exist
	/// locally. It gathers the distinct shared assessments of all batteries and sub-batteries, then
	/// downloads the missing ones with the same retry and 60-second wait scheme. The missing list
	/// is recomputed each pass.
	/// </summary>
	private async Task DownloadAssessments()
	{
		Protocol protocol = ProtocolManager.currentProtocol;

		var batteries = new HashSet<string>(
			protocol.sessions
			.GroupBy(x => x.id)
			.Select(x => x.First().Session.sessionElements)
			.SelectMany(x => x)
			.GroupBy(x => x.id)
			.Select(x => x.First().Element)
			.OfType<Study.BatterySessionElement>()
			.Select(x => x.batteryName));

		var batteryQueue = new Queue<string>(batteries);

		while (batteryQueue.Count > 0)
		{
			var current = batteryQueue.Dequeue();

			// Stage 1 is expected to have fetched every battery, so an absent one here aborts the
			// stage.
			if (!Serialization.BatterySerialization.HasBattery(current))
				throw new Exception($"Missing battery when download assessments: {current}");

			foreach (var battery in Serialization.BatterySerialization.GetSubBatteries(current))
			{
				if (batteries.Add(battery)) batteryQueue.Enqueue(battery);
			}
		}

		var assessments = batteries.SelectMany(Serialization.BatterySerialization.GetSharedAssessments).Distinct().ToArray();


		int erroredAttempts = 0;

		if (assessments.Length == 0) return;

		while (erroredAttempts <= 5)
		{
			bool activeDownloads = false;

			// Recomputed on every pass, so assessments fetched in an earlier pass are not
			// requested again.
			var required = assessments.Where(x => !Serialization.AssessmentSerialization.HasAssessment(x)).ToArray();

			if (required.Length > 0)
			{
				activeDownloads = true;
				Serialization.AssessmentSerialization.DownloadAssessments(
					required.Select(x => Serialization.AssessmentSerialization.GetSanitizedAssessmentFilename(x)), () =>
					{
						activeDownloads = false;
					},
					(code, error) =>
					{
						activeDownloads = false;
						lastErrorMessage = error;
						++erroredAttempts;
					});


				for (var cumulativeWait = 0; activeDownloads && cumulativeWait < 60_000; cumulativeWait += 200)
					await Task.Delay(200);

				Serialization.AssessmentSerialization.DeserializeAll();

				if (activeDownloads)
					throw new Exception("Assessment Downloads failed to finish within a minute");
			}

			else
			{
				return;
			}
		}

		throw new Exception($"Downloads failed to finish without errors over {erroredAttempts} attempts. Last Error:\n{lastErrorMessage}");
	}

	/// <summary>
	/// Collects the stimulus modules the batteries depend on and asks the user to confirm the
	/// estimated size. It then downloads the still-missing modules one at a time over at most five
	/// passes.
	/// </summary>
	private async Task DownloadStimuli(System.IProgress<string> progressUpdater)
	{
		var batteries = new HashSet<string>(
			ProtocolManager.currentProtocol.sessions
			.GroupBy(x => x.id)
			.Select(x => x.First().Session.sessionElements)
			.SelectMany(x => x)
			.GroupBy(x => x.id)
			.Select(x => x.First().Element)
			.OfType<Study.BatterySessionElement>()
			.Select(x => x.batteryName));

		var batteryQueue = new Queue<string>(batteries);

		while (batteryQueue.Count > 0)
		{
			var current = batteryQueue.Dequeue();

			if (!Serialization.BatterySerialization.HasBattery(current))
				throw new Exception($"Missing battery when download assessments: {current}");

			foreach (var battery in Serialization.BatterySerialization.GetSubBatteries(current))
			{
				if (batteries.Add(battery)) batteryQueue.Enqueue(battery);
			}
		}

		var requiredModules = new HashSet<ModuleType>();
		foreach (var b in batteries)
		{
			// Each call adds into the same set, so a module needed by several batteries is counted
			// and downloaded once.
			Serialization.BatterySerialization.GetBatteryDependencies(b, requiredModules);
		}

		int attempts = 0;

		var requiredDownloads = requiredModules.Where(GetDownloadRequired).ToArray();

		if (requiredDownloads.Length > 0)
		{
			// Sum of the per-module estimates in MB. Example: two CoordinateResponse talkers plus
			// TENoise give 30 + 30 + 50 = 110.
			var downloadSize = requiredDownloads.Select(GetDownloadSize).Sum();

			var response = RALNOFEN.UI.Dialogs.ModalDialog.Response.Pending;

			RALNOFEN.UI.Dialogs.ModalDialog.ShowSimpleModal(
				RALNOFEN.UI.Dialogs.ModalDialog.Mode.OKCancel,
				"Download required",
				$"To proceed with this study, you will need to download {downloadSize} MB of stimuli used in the experiment.",
				modalResponse =>
				{
					response = modalResponse;
				}
			);

			// Polls every 16 ms until the modal callback replaces Pending with the user's answer.
			while (response == RALNOFEN.UI.Dialogs.ModalDialog.Response.Pending)
				await Task.Delay(16);

			switch (response)
			{
				case ModalDialog.Response.OK: break;
				case ModalDialog.Response.Cancel: throw new Exception("Download Cancelled.");
				default:
				{
					Debug.LogError($"Unexpected modalResponse: {response}");
					throw new Exception("Download Cancelled.");
				}
			};
		}

		// The test uses the value before the increment, so the body runs with attempts 1 to 6.
		// Passes 1 to 5 download. On pass 6 the loop throws if anything is still missing, and the
		// message reports attempts - 1 = 5. It breaks as soon as a pass finds nothing required.
		while (attempts++ <= 5)
		{
			requiredDownloads = requiredModules.Where(GetDownloadRequired).ToArray();

			if (requiredDownloads.Length <= 0)
			{
				break;
			}

			if (attempts == 6)
				throw new Exception($"Module downloads failed to finish within {attempts - 1} attempts. Last Error Message: {lastErrorMessage}");

			for (var i = 0; i < requiredDownloads.Length; ++i)
			{
				// The first pass shows "2 / 3"; later passes add the attempt, as in "Attempt 2: 2
				// / 3".
				if (attempts == 1)
				{
					progressUpdater.Report($"{i + 1} / {requiredDownloads.Length}");
				}
				else
				{
					progressUpdater.Report($"Attempt {attempts}: {i + 1} / {requiredDownloads.Length}");
				}
				bool activeDownload = true;
				// DownloadModule calls one of the callbacks before its task completes in every
				// handled case, so the flag is normally already clear when polling starts. The
				// 300,000 ms bound (1,500 polls of 200 ms) caps the wait otherwise.
				await DownloadModule(requiredDownloads[i],
					() =>
					{
						activeDownload = false;
					},
					(result) =>
					{
						// An error does not throw here; the module stays missing and is retried on
						// the next pass.
						activeDownload = false;
						lastErrorMessage = result;
					}
				);

				for (int cumulativeWait = 0; activeDownload && cumulativeWait < 300_000; cumulativeWait += 200)
					await Task.Delay(200);

				if (activeDownload) throw new Exception($"{requiredDownloads[i]} failed to finish within 5 minutes.");
			}
		}
	}

	/// <summary>
	/// Maps a module type to its library download. Exceptions from a library are turned into
	/// errorCallback calls, while an unhandled module type throws NotImplementedException directly
	/// to the caller.
	/// </summary>
	private static async Task DownloadModule(ModuleType moduleType, System.Action successCallback, System.Action<string> errorCallback)
	{
		switch (moduleType)
		{
			case ModuleType.CoordinateResponse_0:
			case ModuleType.CoordinateResponse_1:
			case ModuleType.CoordinateResponse_2:
			case ModuleType.CoordinateResponse_3:
			case ModuleType.CoordinateResponse_4:
			case ModuleType.CoordinateResponse_5:
			case ModuleType.CoordinateResponse_6:
			case ModuleType.CoordinateResponse_7:

				try
				{
					// The talker is the module's offset from CoordinateResponse_0 cast to Talker,
					// so CoordinateResponse_0 gives talker value 0.
					await Stimuli.SpatialRelease.SpatialReleaseLibrary
					.DownloadCRMTalker((Stimuli.SpatialRelease.Talker)(moduleType - ModuleType.CoordinateResponse_0));
					successCallback();
				}
				catch (Exception ex)
				{
					errorCallback(ex.Message);
				}

				break;

			case ModuleType.DichoticSentences:
				try
				{
					await Stimuli.DichoticSentences.DichoticSentencesLibrary
					.DownloadDichoticSentences();
					successCallback();
				}
				catch (Exception ex)
				{
					errorCallback(ex.Message);
				}


				break;

			case ModuleType.Digits:
				try
				{
					await Stimuli.DigitSequence.DigitSequenceLibrary
					.DownloadDigits();
					successCallback();
				}
				catch (Exception ex)
				{
					errorCallback(ex.Message);
				}


				break;

			case ModuleType.TENoise:
				try
				{
					await Stimuli.PreBuiltNoise.PreBuiltNoiseLibrary
					.DownloadTEN();
					successCallback();
				}
				catch (Exception ex)
				{
					errorCallback(ex.Message);
				}

				break;

			case ModuleType.ACT:
				try
				{
					await ACT.ACTLibrary.Download();
					successCallback();
				}
				catch (Exception ex)
				{
					errorCallback(ex.Message);
				}

				break;

			default:
				throw new NotImplementedException(string.Format("ModuleType download not implemented: {0}", moduleType));
		}
	}

	/// <summary>
	/// Returns true when the module's stimuli are not available locally. It covers the same module
	/// types as DownloadModule, so every module it reports as required has a download path.
	/// </summary>
	private static bool GetDownloadRequired(ModuleType module)
	{
		switch (module)
		{
			case ModuleType.CoordinateResponse_0:
			case ModuleType.CoordinateResponse_1:
			case ModuleType.CoordinateResponse_2:
			case ModuleType.CoordinateResponse_3:
			case ModuleType.CoordinateResponse_4:
			case ModuleType.CoordinateResponse_5:
			case ModuleType.CoordinateResponse_6:
			case ModuleType.CoordinateResponse_7:
				return !Stimuli.SpatialRelease.SpatialReleaseLibrary.GetCRMTalkerAvailable((Stimuli.SpatialRelease.Talker)(module - ModuleType.CoordinateResponse_0));

			case ModuleType.DichoticSentences:
				return !Stimuli.DichoticSentences.DichoticSentencesLibrary.GetDichoticSentencesAvailable();

			case ModuleType.Digits:
				return !Stimuli.DigitSequence.DigitSequenceLibrary.GetDigitsAvailable();

			case ModuleType.TENoise:
				return !Stimuli.PreBuiltNoise.PreBuiltNoiseLibrary.GetTENAvailable();

			case ModuleType.ACT:
				return !ACT.ACTLibrary.IsAvailable;

			default:
				throw new NotImplementedException(string.Format("ModuleType not implemented: {0}", module));
		}
	}

	/// <summary>
	/// Fixed per-module estimates in MB, used only for the confirmation prompt.
	/// </summary>
	private static int GetDownloadSize(ModuleType module)
	{
		switch (module)
		{
			case ModuleType.CoordinateResponse_0:
			case ModuleType.CoordinateResponse_1:
			case ModuleType.CoordinateResponse_2:
			case ModuleType.CoordinateResponse_3:
			case ModuleType.CoordinateResponse_4:
			case ModuleType.CoordinateResponse_5:
			case ModuleType.CoordinateResponse_6:
			case ModuleType.CoordinateResponse_7:
				return 30;

			case ModuleType.DichoticSentences:
				return 1;

			case ModuleType.Digits:
				return 1;

			case ModuleType.TENoise:
				return 50;

			case ModuleType.ACT:
				return 4;

			default:
				throw new NotImplementedException(string.Format("ModuleType not implemented: {0}", module));
		}
	}

	/// <summary>
	/// Asks ProtocolManager to load the protocol at the current session and element. FileLoaded and
	/// ProtocolFinished count as success. UncaughtEnding moves to the start of the next session and
	/// retries. Every other status shows a modal and returns false. userName is only passed along
	/// to the retry.
	/// </summary>
	public bool PrepareProtocol(string userName)
	{
		ProtocolStatus retValue = ProtocolManager.TryUpdateProtocol(Key.ProtocolSet, Key.ProtocolKey, ProtocolManager.SessionNumber, ProtocolManager.ElementNumber);
		switch (retValue)
		{
			case ProtocolStatus.FileLoaded:
			{
				return true;
			}
			case ProtocolStatus.ProtocolFinished:
			{
				return true;
			}
			case ProtocolStatus.Uninitialized:
			{
				Debug.LogError("Uninitialized");
				ModalDialog.ShowSimpleModal(
					ModalDialog.Mode.OK,
					"Protocol Failure",
					$"Failed to load or locate protocol set \"{Key.ProtocolSet}\".\n\nChange to valid value, like \"DefaultSet\", before proceeding.");

				return false;
			}
			case ProtocolStatus.KeyError:
			{
				Debug.LogError("Invalid Protocol");
				ModalDialog.ShowSimpleModal(
					ModalDialog.Mode.OK,
					"Protocol Failure",
					$"Invalid protocolKey \"{Key.ProtocolKey}\".\n\nChange to a valid value before proceeding.");

				return false;
			}
			case ProtocolStatus.UncaughtEnding:
			{
				Debug.LogError("Session Element Limit Exceeded");
				// Example: session 2, element 7 becomes session 3, element 0, and the load is
				// attempted again.
				ProtocolManager.SessionNumber++;
				ProtocolManager.ElementNumber = 0;
				return PrepareProtocol(userName);
			}
			// SessionFinished is treated as an error here, together with any unlisted status.
			case ProtocolStatus.SessionFinished:
			default:
			{
				Debug.LogError($"Unexpected ProtocolStatus: {retValue}");
				ModalDialog.ShowSimpleModal(
					ModalDialog.Mode.OK,
					"Load user error",
					$"There was an error - unable to Initiate Study.  Error code: {retValue}");

				return false;
			}
		}
	}

	private void UpdateUI()
	{
		// The unlocked label shows while the global data is not locked.
		deviceUnlockedText.SetActive(!PlayerData.GlobalData.IsLocked);
				startButton.interactable = selectedUserButton != null;
	}

	/// <summary>
	/// Always returns true. Downloads run only until a full download has set Key.AllDownloaded;
	/// after that, Launch runs directly.
	/// </summary>
	private bool LoadUser(string userName)
	{
		if (Key.AllDownloaded)
		{
			Launch();
		}
		else
		{
			DownloadRequirements(Launch);
		}

		return true;
	}

	/// <summary>
	/// SessionNumber is displayed plus one, so internal session 0 is shown as "Session 1".
	/// </summary>
	private void Launch()
	{
		if (ProtocolManager.SessionInProgress)
		{
			ModalDialog.ShowSimpleModal(
				ModalDialog.Mode.YesNo,
				"Resume Session",
				$"Session {ProtocolManager.SessionNumber + 1} was partially-completed.\n\n" +
				$"Would you like to resume now?",
				ResumeSessionCallback);
		}
		else
		{
			StartStudy(false);
		}
	}

	/// <summary>
	/// Yes resumes the session and saves progress. No leaves the user logged in without starting
	/// anything.
	/// </summary>
	private void ResumeSessionCallback(ModalDialog.Response response)
	{
		switch (response)
		{
			case ModalDialog.Response.Yes:
			{
				StartStudy(true);
				// Make sure to save progress
				PlayerData.Save();
				break;
			}
			case ModalDialog.Response.No:
			{
				// Do nothing
				break;
			}
			default:
			{
				Debug.LogError($"Unexpected ModalDialog.Response: {response}");
				break;
			}
		}
	}

	//start the protocol for the user
	private void StartStudy(bool resuming)
	{
		// Runs the next protocol element; resuming tells the manager to continue the partly
		// completed session.
		ProtocolStatus retValue = ProtocolManager.ExecuteNextElement(resuming);
		switch (retValue)
		{
			case ProtocolStatus.SessionFinished:
			{
				Debug.LogError("Received session finished message on start");
				break;
			}
			case ProtocolStatus.ProtocolFinished:
			{
				Debug.Log("Finished");
				ModalDialog.ShowSimpleModal(
					ModalDialog.Mode.BackOnly,
					"Study Finished",
					"You are finished with the study.");
				break;
			}
			case ProtocolStatus.FileLoaded:
			{
				break;
			}
			default:
			{
				Debug.LogError($"Unexpected ProtocolStatus: {retValue}");
				break;
			}
		}
	}

	/// <summary>
	/// Reachable only with a selection, because UpdateUI makes the start button interactable only
	/// when selectedUserButton is set.
	/// </summary>
	private void StartButtonPressed()
	{
		string userName = selectedUserButton.UserName;

		// Logging in clears the previous session's logs, as in AddServerUser, and happens before
		// PrepareProtocol reads the study keys.
		if (!PlayerData.LogIn(userName, LogManager.ClearAllLogs))
		{
			ModalDialog.ShowSimpleModal(
				ModalDialog.Mode.OK,
				"Load Failed",
				$"Unable to load user {userName}");

			return;
		}

		if (!PrepareProtocol(userName))
		{
			ModalDialog.ShowSimpleModal(
				ModalDialog.Mode.OK,
				"Load Failed",
				$"Unable to load user {userName}");

			return;
		}

		LoadUser(userName);
	}
}
