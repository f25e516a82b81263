/*
 * Vertical menu that gives each child menu item a horizontal strip of the screen for its camera
 * and tracks the selected Index. Each frame it animates every camera's field of view,
 * desaturation, border and draw depth from Index. Up and down move Index with wrap-around and skip
 * unselectable items. Enter is passed to the chosen item, and holding back either loads
 * PreviousLevel or fades out to quit.
 */
using UnityEngine;

public class MenuItemSelector : ListSelector
{
	public int Index { get; private set; }

	public bool MakeActiveOnStart;

	public bool PreserveViewports;

	public string PreviousLevel;

	public bool QuitOnBack;

	public bool OptionsEnabled;

	private MenuItemBase[] menuItems;

	private Vector3 startPosition;
	private Quaternion startRotation;
	private float introLerpAlpha = 0;

	private bool quitting;
	private float quitTimer;

	private string[] quitMessages = {
		"See ya",
		"Bye",
		"Good bye",
		"Later",
		"Catch ya later",
		"Thanks for playing!",
		"Wait don't leave!",
		"See you next time",
		"It's been great",
		"Please don't go",
		"Cheerio",
		"Ciao",
		"I'll always remember this",
		"That was fun",
		"Let's do it again sometime!",
		"You always hang up first :(",
		"You're busy I get it",
		"Come back anytime!",
		"Thanks for stopping by",
		"Please like and subscribe",
		"See you later",
		"Miss u",
		"xoxo",
	};

	private string originalQuitText;

	private string currentQuitMessage;

	private MenuItemBase currentSelected;

	void Start()
	{
		// Child order sets the menu order from top to bottom; the array is gathered again only
		// when an item is removed on select.
		menuItems = GetComponentsInChildren<MenuItemBase>();

		// Saved so SelectBackReleased can restore the text after a random quit message has
		// replaced it.
		originalQuitText = UIManager.Instance.QuitFade.GetComponentInChildren<UnityEngine.UI.Text>(true).text;

		if (MakeActiveOnStart && Game.Instance != null)
		{
			Game.Instance.CurrentMenuSelector = this;
		}
	}
	
	protected override void Update()
	{
		// Rises from 0 to 1 over the first second; until then every camera zooms from 180 to 40
		// degrees and borders stay hidden.
		introLerpAlpha = Mathf.Clamp01(introLerpAlpha + Time.deltaTime);

		for (int i = 0; i < menuItems.Length; ++i)
		{
			Rect rect = menuItems[i].Camera.rect;

			// With 3 items, item 0 gets y from 2/3 to 1 (top) and item 2 gets 0 to 1/3. The strip
			// is applied only when PreserveViewports is off.
			Vector2 min = new Vector2(0, (menuItems.Length - i - 1) * (1 / (float)menuItems.Length));
			Vector2 max = new Vector2(1, (menuItems.Length - i) * (1 / (float)menuItems.Length));

			if (!PreserveViewports)
			{
				rect.min = min;
				rect.max = max;
			}

			if (introLerpAlpha < 1)
			{
				menuItems[i].Camera.fieldOfView = Mathfx.Hermite(180, 40, introLerpAlpha);

				if (menuItems[i].Border != null)
					menuItems[i].Border.SetActive(false);
			}
			else
			{
				var desatShader = menuItems[i].DesaturateShaderOverride != null ? menuItems[i].DesaturateShaderOverride : menuItems[i].Camera.GetComponent<FullscreenShader>();

				float strength = desatShader.Strength;

				// Unselected items fade toward full desaturation and a 40 degree view; the
				// selected one loses desaturation and its view swings between 38 and 42 degrees.
				if (i != Index)
				{
					menuItems[i].Selected = false;

					strength = Mathf.Lerp(strength, 1, Time.deltaTime * 6);

					menuItems[i].Camera.fieldOfView = Mathf.Lerp(menuItems[i].Camera.fieldOfView, 40, Time.deltaTime);

					if (menuItems[i].Border != null)
						menuItems[i].Border.SetActive(false);
				}
				else if (i == Index)
				{
					menuItems[i].Selected = true;

					strength = Mathf.Lerp(strength, 0, Time.deltaTime * 5);
					menuItems[i].Camera.fieldOfView = 40 + Mathf.Sin(Time.time * 4) * 2;

					if (menuItems[i].Border != null)
						menuItems[i].Border.SetActive(true);
				}

				// Unselectable items keep whatever desaturation strength they already had.
				if (menuItems[i].IsSelectable)
				{
					desatShader.Strength = strength;
				}
			}

			menuItems[i].Camera.rect = rect;
			// Depth 1 draws the selected camera above the others at -1.
			menuItems[i].Camera.depth = (i == Index) ? 1 : -1;
		}

		if (quitting)
		{
			quitTimer += Time.deltaTime;

			var color = UIManager.Instance.QuitFade.GetComponent<UnityEngine.UI.Image>().color;
			// Mathf.Lerp clamps, so alpha equals quitTimer until it reaches 1; the message appears
			// at 0.9 s and the application quits after 1 s unless back is released first.
			color.a = Mathf.Lerp(0, 1, quitTimer);
			UIManager.Instance.QuitFade.GetComponent<UnityEngine.UI.Image>().color = color;

			if (quitTimer > 0.9f)
			{
				UIManager.Instance.QuitFade.GetComponentInChildren<UnityEngine.UI.Text>().text = currentQuitMessage;
			}

			if (quitTimer > 1)
			{
				Application.Quit();
			}
		}

		if (Players.Instance != null)
		{
			for (int i = 0; i < Players.Instance.PlayerList.Length; ++i)
			{
				var player = Players.Instance.PlayerList[i];

				if (player.PlayerInput == null)
					continue;

				if (player.PlayerInput.GetButtonDown("Menu Option"))
				{
					if (OptionsEnabled)
					{
						Game.Instance.StartOptions();
					}
				}
			}
		}

		base.Update();
	}

	void UpdateItem()
	{
		// An unselectable current item is passed over by calling SelectRight.
		if (menuItems != null && !menuItems[Index].IsSelectable)
		{
			SelectRight();
		}
	}
	
	public override void SelectUp()
	{
		base.SelectUp();

		Index--;

		if (Index < 0)
			Index = menuItems.Length - 1;

		GetComponent<AudioSource>().PlayOneShot(Game.Instance.MenuSelectSound);

		// Recurses in the same direction until a selectable item is reached.
		if (!menuItems[Index].IsSelectable)
		{
			SelectUp();
		}

		UpdateItem();
	}
	
	public override void SelectDown()
	{
		base.SelectDown();
		
		Index++;

		if (Index >= menuItems.Length)
			Index = 0;

		GetComponent<AudioSource>().PlayOneShot(Game.Instance.MenuSelectSound);

		if (!menuItems[Index].IsSelectable)
		{
			SelectDown();
		}

		UpdateItem();
	}
	
	public override void SelectEnter()
	{
		base.SelectEnter();

		// The removed item is deactivated, so the fresh search leaves it out; Index returns to 0
		// and is moved on if that item is unselectable.
		if (menuItems[Index].RemoveOnSelect)
		{
			menuItems[Index].gameObject.SetActive(false);
			
			menuItems = GetComponentsInChildren<MenuItemBase>();

			Index = 0;
			UpdateItem();

			return;
		}

		// The selector is deactivated before the item acts, so it stops updating and handling
		// input.
		gameObject.SetActive(false);

		menuItems[Index].SelectEnter();
	}
	
	public override void SelectBack()
	{
		base.SelectBack();

		// PreviousLevel takes priority; QuitOnBack is consulted only when it is empty.
		if (!string.IsNullOrEmpty(PreviousLevel))
		{
			LevelController.Instance.LoadLevel(PreviousLevel, false);
		}
		else if (QuitOnBack)
		{
			quitting = true;
			quitTimer = 0;

			UIManager.Instance.QuitFade.SetActive(true);
			currentQuitMessage = quitMessages[Random.Range(0, quitMessages.Length)];
		}
	}

	public override void SelectBackReleased()
	{
		base.SelectBackReleased();

		// Releasing back cancels a pending quit and returns the fade to hidden, transparent and
		// with its original text.
		quitting = false;
		quitTimer = 0;

		UIManager.Instance.QuitFade.GetComponentInChildren<UnityEngine.UI.Text>(true).text = originalQuitText;

		UIManager.Instance.QuitFade.SetActive(false);
		var color = UIManager.Instance.QuitFade.GetComponent<UnityEngine.UI.Image>().color;
		color.a = 0;
		UIManager.Instance.QuitFade.GetComponent<UnityEngine.UI.Image>().color = color;
	}
}
