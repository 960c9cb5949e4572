/*
 * A level editor that runs inside the Unity scene. The left area of EditorWidth x EditorHeight
 * pixels is a canvas where the mouse draws, moves and scales textured quads. Side panels list the
 * textures and the children of the active layer, and bottom panels edit the selected objects, the
 * tools, the layers and the files. Update reads mouse and keyboard input and sends it to the
 * current tool. OnGUI draws the panels and turns clicks into edits; it also converts dragRect,
 * which Update sets from the mouse, into finalSelectedRect in grid units, and the tools read that
 * back on the next frame. selectedObjects holds a snapshot of each selected object for Revert, the
 * sel_* strings mirror the property fields, and levels are saved and loaded as prefabs under
 * Assets/LevelData.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;
using MiniJSON;
using UnityEditor;

public class LevelEditor : MonoBehaviour {
	public int EditorWidth = 1024;
	public int EditorHeight = 768;

	/// <summary>
	/// Every Texture2D under Resources/PNG, loaded in Start; the texture numbers shown and typed in
	/// the properties panel are indices into this array.
	/// </summary>
	private Texture2D[] textureArray;
	/// <summary>
	/// Multiplier between grid cells and the values displayed; both assignments in this class set
	/// it to 1.
	/// </summary>
	private int grid = 1;
	/// <summary>
	/// Zoom exponent: the camera's orthographic size is Screen.height / 2^zoomin, Update clamps it
	/// to -1..6, and grid textures are cached under the key zoomin-1.
	/// </summary>
	private int zoomin = 1;
	/// <summary>
	/// Pan offset in screen pixels, changed in steps of snap by middle-mouse dragging; it is
	/// subtracted from finalSelectedRect and applied to the camera position.
	/// </summary>
	private int offsetx;
	private int offsety;
	/// <summary>
	/// Offsets captured when the middle button goes down, so each frame's drag delta is added to
	/// the starting pan instead of accumulating.
	/// </summary>
	private int prev_offsetx;
	private int prev_offsety;
	/// <summary>
	/// Step in pixels for Shift-snapping, nudging and panning; it is editable in the bottom panel.
	/// </summary>
	private int snap = 16;
	private int currentTexture;
	/// <summary>
	/// 0 is draw, 1 is move and 2 is scale, matching the order of toolIcon and toolText.
	/// </summary>
	private int selectedTool = 0;

	private Texture2D menuBG;
	private Texture2D menuBG2;
	private Texture2D selectedTexture;
	private Texture2D[] toolIcon;
	private string[] toolText;
	private Texture2D listSelect;
	/// <summary>
	/// Grid textures keyed by zoomin-1, built lazily the first time OnGUI needs a zoom level.
	/// </summary>
	private Hashtable gridFinalImage = new Hashtable();

	private Vector2 textureScrollView = Vector2.zero;
	private Vector2 objScrollView = Vector2.zero;
	private Vector3 offsetMousePos;
	/// <summary>
	/// Camera position with no pan at the current zoom, computed by UpdateCameraPosition; the pan
	/// offsets are applied on top of it.
	/// </summary>
	private Vector3 cam_pos = Vector3.zero;

	/// <summary>
	/// True between a left press and its release in the draw tool; while it is set, Update stops
	/// re-anchoring dragRect at the cursor, so the drag keeps its start corner.
	/// </summary>
	private bool isMouseDown;
	private bool isMiddleMouseDown;
	private bool isDragObject;
	private bool isDrawGrid = true;
	/// <summary>
	/// Set when the property fields or a tool changed objects after the last Apply or Revert; it
	/// turns the Apply button green.
	/// </summary>
	private bool isChanged;

	/// <summary>
	/// GUI-space rectangle with y growing downward: x and y are the anchor under the cursor, and
	/// width and height are the drag extent.
	/// </summary>
	private Rect dragRect;
	/// <summary>
	/// dragRect converted by OnGUI into grid cells and shifted by the pan offset; the tools and the
	/// info text read it.
	/// </summary>
	private Rect finalSelectedRect;

	private string file_status = string.Empty;
	private string textureFilter = string.Empty;
	private string saveFile = string.Empty;
	private string imagePath = string.Empty;
	private string dataPath = string.Empty;
	/// <summary>
	/// While true, GUI controls are disabled and Update returns before handling any input.
	/// </summary>
	private bool isDialogOpen;
	private int selectedGuiIndex;

	// selected gui properties
	private string sel_x , sel_y , sel_w , sel_h , sel_texture , sel_name;
	private bool sel_tiled;

	/// <summary>
	/// Maps each selected Transform to an ObjectData snapshot of its position, scale, texture and
	/// name taken when it was selected; Revert restores it and Apply retakes it.
	/// </summary>
	private Hashtable selectedObjects = new Hashtable();
	private float message_timer;
	/// <summary>
	/// Number of textures that matched the filter on the previous OnGUI pass; it sizes the scroll
	/// content before the loop recounts it.
	/// </summary>
	private int filterArrayLength;

	private GUIStyle selected;
	private GUIStyle unselected;

	private string loadedPath;
	private Texture2D whiteTexture;
	/// <summary>
	/// Name of the backup prefab that Run saves and Stop reloads.
	/// </summary>
	private string tempFile;

	public GameObject prefabBaseObject;
	public GameObject prefabPlayer;
	private GameObject player;

	/// <summary>
	/// The order sets depth: CreateLayers puts Front1 at z -200 and each later layer 100 further
	/// back, and index 2 ("Game") becomes the default active layer.
	/// </summary>
	private string[] layerNames = new string[] { "Front1", "Front2", "Game", "Back1", "Back2", "Back3" };
	private GameObject levelRoot;
	private GameObject rootObject;
	private GameObject[] layerObjects;
	/// <summary>
	/// Counter that names newly drawn objects "0", "1", and so on; OnNewFile resets it.
	/// </summary>
	private int createIndex;
	/// <summary>
	/// Selection size seen on the last frame; when selectedObjects.Count differs, Update reloads
	/// the property fields.
	/// </summary>
	private int selectedCount;
	/// <summary>
	/// While true, Update drives Time.timeScale to 0; while false, it drives it back to 1.
	/// </summary>
	public bool isPauseTime;
	/// <summary>
	/// While set, LateUpdate forces the time scale to 0 every frame, so the Frame button lets about
	/// one frame of game time pass.
	/// </summary>
	private bool isFrameByFrame;

	/// <summary>
	/// The config paths are read first, then a 1x1 white texture is built. LevelRoot must exist
	/// before CreateLayers parents the layers under it, and CreateLayers needs a CameraFollow on
	/// the main camera.
	/// </summary>
	private void Awake() {
		OpenConfigFile();
		whiteTexture = new Texture2D(1, 1);
		whiteTexture.SetPixel(0, 0, Color.white);
		whiteTexture.Apply();
		levelRoot = new GameObject();
		levelRoot.name = "LevelRoot";
		CreateLayers();
	}

	/// <summary>
	/// Rebuilds the six layer objects under levelRoot, destroying any existing ones and clearing
	/// CameraFollow's layer list. Depth is -200 + i*100, so Front1 sits at -200, Game at 0 and
	/// Back3 at 300. Front1 scrolls at -0.5 and Back2 and Back3 at 0.4 and 0.8; the other layers
	/// get no ScrollingLayer.
	/// </summary>
	private void CreateLayers() {
		if (layerObjects == null) {
			layerObjects = new GameObject[ layerNames.Length ];
		}
		CameraFollow cf = Camera.main.GetComponent<CameraFollow>();
		cf.ClearLayers();
		for (int i=0; i < layerNames.Length; i++) {
			if (layerObjects[i] != null) {
				// Unity's Destroy takes effect at the end of the frame, so the old and new layers
				// coexist briefly.
				Destroy(layerObjects[i]);
			}
			layerObjects[i] = new GameObject(layerNames[i]);
			layerObjects[i].transform.position = new Vector3(0f,0f,-200+i*100);
			layerObjects[i].transform.parent = levelRoot.transform;
			layerObjects[i].tag = "Layer";
			if (layerObjects[i].name == "Front1") {
				ScrollingLayer sl = layerObjects[i].AddComponent<ScrollingLayer>();
				sl.speed = -0.5f;
			} else if ( layerObjects[i].name == "Back2" ) {
				ScrollingLayer sl = layerObjects[i].AddComponent<ScrollingLayer>();
				sl.speed = 0.4f;
			} else if ( layerObjects[i].name == "Back3" ) {
				ScrollingLayer sl = layerObjects[i].AddComponent<ScrollingLayer>();
				sl.speed = 0.8f;
			}
		}
		rootObject = layerObjects[2];
	}
	
	/// <summary>
	/// The image folder defaults to an "image" folder beside Assets; for example,
	/// ".../Project/Assets" becomes ".../Project/image". A config.txt in the working directory can
	/// override the image path on its first line and the data path on its second. A non-empty
	/// PlayerPrefs value "LastSavedPosition" then overrides the data path again.
	/// </summary>
	private void OpenConfigFile() {
		imagePath = Application.dataPath;
		imagePath = imagePath.Substring( 0 , imagePath.LastIndexOf("/") ) +"/image";

		dataPath = Application.dataPath;
		tempFile = "EditorBackupFile";
		if ( File.Exists( "config.txt" ) ) {
			string[] lines = File.ReadAllLines( "config.txt" );
			if ( lines.Length > 0 ) {
				imagePath = lines[0];
			}
			if ( lines.Length > 1 ) {
				dataPath = lines[1];
			}
		}
		string lastSaved = PlayerPrefs.GetString( "LastSavedPosition" , string.Empty );
		if ( lastSaved != string.Empty ) {
			dataPath = lastSaved;
		}
		
		// create image folder if it's missed
		if ( !Directory.Exists( imagePath ) ) {
			Directory.CreateDirectory( imagePath );
		}
	}

	void Start () {
		string fullpath = imagePath;

		// Texture indices follow the order Resources.LoadAll returns, and the properties panel and
		// the draw tool use those indices.
		UnityEngine.Object []list = Resources.LoadAll( "PNG" , typeof(Texture2D) );
		textureArray = new Texture2D[ list.Length ];
		for ( int i=0; i < list.Length; i++ ) {
			textureArray[ i ] = list[i] as Texture2D;
		}

		selectedTexture = Resources.Load("Editor_Selected",typeof(Texture2D)) as Texture2D;
		menuBG = Resources.Load("Editor_MenuBG",typeof(Texture2D)) as Texture2D;
		menuBG2 = Resources.Load("Editor_MenuBG2",typeof(Texture2D)) as Texture2D;
		listSelect = Resources.Load("Editor_ListSelect",typeof(Texture2D)) as Texture2D;
		toolIcon = new Texture2D[3];
		toolIcon[0] = Resources.Load("icon_rect",typeof(Texture2D)) as Texture2D;
		toolIcon[1] = Resources.Load("icon_move",typeof(Texture2D)) as Texture2D;
		toolIcon[2] = Resources.Load("icon_scale",typeof(Texture2D)) as Texture2D;
		toolText = new string[3];
		toolText[ 0 ] = "Draw Tool (R)";
		toolText[ 1 ] = "Move Tool (M)";
		toolText[ 2 ] = "Scale Tool (S)";

		// Only the grid for the starting zoom is built here; OnGUI builds the others on demand.
		OnCreateGridImage();

		InitGuiStyle();

		// Same size formula as UpdateCameraPosition: at zoomin 1 the size is half the screen
		// height, which makes one world unit equal one screen pixel.
		Camera.main.orthographicSize = Screen.height * Mathf.Pow( 0.5f , zoomin );

		// create player
		CreatePlayer();
	}

	/// <summary>
	/// The selected style copies the white, centered text of unselected and adds the listSelect
	/// background for highlighted rows in the object list.
	/// </summary>
	private void InitGuiStyle() {
		unselected = new GUIStyle();
		unselected.normal.textColor = Color.white;
		unselected.active.textColor = Color.white;
		unselected.alignment = TextAnchor.MiddleCenter;

		selected = new GUIStyle( unselected );
		selected.normal.background = listSelect;
	}

	/// <summary>
	/// Lines are 25% black, and the texture is stored under the current zoom's key.
	/// </summary>
	private void OnCreateGridImage() {
		Color c = new Color(0f,0f,0f,0.25f);
		gridFinalImage[ zoomin-1 ] = CreateGrid( EditorWidth , EditorHeight , zoomin , c );
	}

	// create grid texture
	private Texture2D CreateGrid( int width , int height , int zoom , Color border ) {
		Texture2D tex = new Texture2D( width , height , TextureFormat.ARGB32 , false );
		int main_size =  grid * Mathf.RoundToInt( Mathf.Pow( 2f , zoom-1 ) * 16f );
		int small_size = grid * Mathf.RoundToInt( Mathf.Pow( 2f , zoom-1 ) );
		if ( zoom < 3 ) {
			small_size *= 4;
		}
		Color inside = Color.clear;
		Color border_small = new Color( border.r , border.g , border.b , border.a/2f );
		for ( int i=0; i < EditorWidth; i++ ) {
			for ( int j=0; j < EditorHeight; j++ ) {
				if ( i % (main_size) == 0 || ( ( EditorHeight-j) % (main_size) == 0 ) ) {
					tex.SetPixel( i , j , border );
				} else if ( (small_size > 0) && ( (i % (small_size) == 0) || ( (EditorHeight-j) % (small_size) == 0 ) ) ) {
					tex.SetPixel( i , j , border_small );
				} else {
					tex.SetPixel( i , j , inside );
				}
			}
		}
		tex.Apply();
		return tex;
	}

	/// <summary>
	/// Drawn in order: the canvas grid and drag highlight, the texture and object columns, the info
	/// and file controls, the properties panel, the tools and the layers. Every control is disabled
	/// while a dialog is open.
	/// </summary>
	void OnGUI () {
		if ( isDialogOpen ) {	
			GUI.enabled = false;
		} else {
			GUI.enabled = true;
		}

		if ( isDrawGrid ) {
			if ( gridFinalImage[zoomin-1] == null ) {
				OnCreateGridImage();
			}
			GUI.DrawTexture(new Rect(0,0,EditorWidth,EditorHeight),gridFinalImage[zoomin-1] as Texture2D );
		}

		// Screen pixels per grid cell. At zoomin 2 with grid 1, scale is 2, so a dragRect of (101,
		// 50, 9, 5) gives left 50, top 25, width ceil(4.5) = 5 and height ceil(2.5) = 3, and the
		// highlight covers pixels (100, 50, 10, 6).
		float scale = Mathf.Pow( 2f , zoomin-1 );
		int left = Mathf.FloorToInt( dragRect.x / (scale * grid) );
		int top = Mathf.FloorToInt( dragRect.y / ( scale * grid) );
		int width = Mathf.CeilToInt( dragRect.width / (scale * grid) );
		int height = Mathf.CeilToInt( dragRect.height / (scale * grid) );

		finalSelectedRect = new Rect( left-offsetx , top-offsety , width , height );

		// Dragging up or left gives a non-positive size, so no highlight is drawn and the draw
		// tool creates nothing.
		if ( width > 0 && height > 0 ) {
			GUI.color = new Color( 1f , 1f , 1f , 0.3f );
			GUI.DrawTexture( new Rect( left * scale * grid , top * scale * grid , width * scale * grid , height * scale * grid ) , listSelect );
			GUI.color = Color.white;
		}

		GUI.DrawTexture(new Rect(EditorWidth,0,Screen.width-EditorWidth,Screen.height),menuBG2);
		GUI.DrawTexture(new Rect(0,EditorHeight,Screen.width,Screen.height-EditorHeight),menuBG2);
		// The space right of the canvas is split into two equal columns, one for textures and one
		// for objects; a 1424-pixel-wide screen gives 200 each.
		int sidePanelWidth = (Screen.width-EditorWidth) / 2;

		// show all textures in right side
		Rect sideRect = new Rect( EditorWidth , 50 , sidePanelWidth-5 , EditorHeight - 50 );
		GUI.DrawTexture( sideRect , menuBG );
		textureFilter = GUI.TextField( new Rect( EditorWidth+5 , 5 , sidePanelWidth-20 , 30 ) , textureFilter , 100 );
		int viewHeight = 0;
		if ( textureFilter.Length == 0 ) {
			viewHeight = textureArray.Length;
		} else {
			viewHeight = filterArrayLength;
		}
		textureScrollView = GUI.BeginScrollView( sideRect , textureScrollView , new Rect(0,0,sidePanelWidth-21,viewHeight * sidePanelWidth) );
		filterArrayLength = 0;
		for ( int i=0; i < textureArray.Length; i++ ) {
			// The row position comes from the number of matches so far, so the filtered entries
			// stack without gaps.
			Rect texRect = new Rect( 5 , filterArrayLength * sidePanelWidth , sidePanelWidth-30 , sidePanelWidth-30 );
			if ( textureFilter.Length > 0 && !textureArray[ i ].name.Contains( textureFilter ) ) {
				continue;
			}
			filterArrayLength++;
			// An invisible button under the thumbnail selects that texture and switches to the
			// draw tool.
			if ( GUI.Button(  texRect , string.Empty ) ) {
				currentTexture = i;
				SelectTool( 0 );
			}
			GUI.DrawTexture( texRect , textureArray[ i ] );
			if ( currentTexture == i ) {
				GUI.DrawTexture( texRect , selectedTexture );
			}
		}
		GUI.EndScrollView();

		// show all gui objects side panel
		sideRect = new Rect( EditorWidth + sidePanelWidth , 0 , sidePanelWidth-5 , EditorHeight );
		GUI.DrawTexture( sideRect , menuBG );
		if ( rootObject != null ) {
			// Lists the children of the active layer in 32-pixel rows. Clicking a selected row
			// removes it from the selection, and clicking another row adds it with a fresh
			// snapshot; Update notices the count change and reloads the fields.
			objScrollView = GUI.BeginScrollView( sideRect , objScrollView , new Rect(0,0,sidePanelWidth-21,rootObject.transform.GetChildCount() * 32 ) );
			int prevIndex = selectedGuiIndex;
			for ( int i=0; i < rootObject.transform.GetChildCount (); i++ ) {
				Transform child = rootObject.transform.GetChild( i );
				bool isSelected = selectedObjects.ContainsKey( child );
				if ( isSelected ) {
					if ( GUI.Button( new Rect( 0 , i * 32 , sidePanelWidth-21 , 30 ) , child.name , selected ) ) {
						selectedObjects.Remove( child );
					}
				} else if ( GUI.Button( new Rect( 0 , i * 32 , sidePanelWidth-21 , 30 ) , child.name , unselected ) ) {
					OnSelectObject( child );
				}
			}
			GUI.EndScrollView();
		}
		
		// left - bottom side
		GUI.DrawTexture( new Rect( 0 , EditorHeight+5 , 350 , Screen.height-EditorHeight-5 ) , menuBG );
		string text =string.Empty;
		// finalSelectedRect values are shown multiplied by grid, and "left" and "top" show the pan
		// offset with its sign flipped.
		text += "x: " + finalSelectedRect.x * grid + " y: " + finalSelectedRect.y * grid + "\n";
		text += "w: " + finalSelectedRect.width * grid + " h: " + finalSelectedRect.height * grid + "\n";
		text += "left: " + (-offsetx)*grid + " top: " + (-offsety)*grid + "\n";
		text += "texture : " + currentTexture;
		text += "                  size : " + textureArray[ currentTexture ].width + " x " + textureArray[ currentTexture ].height + "\n";
		text += "filename : " + textureArray[ currentTexture ].name;
		GUI.Label( new Rect( 5 , EditorHeight + 5 , 350 , 100 ) , text );

		// editor property
		isDrawGrid = GUI.Toggle( new Rect( 140 , EditorHeight+30 , 60 , 30 ) , isDrawGrid , "Grid?" );
		// Run saves the level to the backup prefab, resumes time, enables the player and makes the
		// camera follow it. Stop reloads the backup, and through CreatePlayer that pauses again
		// and recreates the player.
		if ( isPauseTime ) {
			if ( GUI.Button( new Rect( 240 , EditorHeight+10 , 60 , 30 ) , "Run" ) ) {
				OnSaveFile( tempFile );
				isPauseTime = false;
				isFrameByFrame = false;
				// do player stuff
				player.SendMessage( "EnablePlayer" , true );
				Camera.main.SendMessage( "SetFollowTarget" , player );
			}
		} else if ( GUI.Button( new Rect( 240 , EditorHeight+10 , 60 , 30 ) , "Stop" ) ) {
			OnOpenFile( tempFile );
		}
		// Pauses and schedules a time scale of 1 for the end of this frame; on the next frames,
		// Update and LateUpdate push it back to 0.
		if ( GUI.Button( new Rect( 240 , EditorHeight+50 , 60 , 30 ) , "Frame" ) ) {
			isPauseTime = true;
			isFrameByFrame = true;
			StartCoroutine( "SetTimeScale" , 1 );
		}

		// file save / load
		saveFile = GUI.TextField( new Rect( 10 , EditorHeight + 100 , 200 , 30 ) , saveFile );
		// OnNewFile clears the selection and the player, and CreateLayers then replaces the layers
		// with empty ones.
		if ( GUI.Button( new Rect( 10 , EditorHeight + 130 , 50 , 30 ) , "New" ) ) {
			OnNewFile();
			CreateLayers();
		} else if ( GUI.Button( new Rect( 70 , EditorHeight + 130 , 50 , 30 ) , "Load" ) ) {
			OnOpenFile( saveFile );
		} else if ( GUI.Button( new Rect( 130 , EditorHeight + 130 , 50 , 30 ) , "Save" ) ) {
			OnSaveFile( saveFile );
		}
		if ( message_timer > 0 ) {
			GUI.Label( new Rect( 20 , EditorHeight + 160 , 100 , 30 ) , file_status );
		}
		string splitedFile = string.Empty;
		// Shows only the file name after the last slash, and only for a path ending in ".txt".
		if ( loadedPath != null && loadedPath.EndsWith( ".txt" ) ) {
			splitedFile = loadedPath.Substring( loadedPath.LastIndexOf( "/" )+1 );
		}
		GUI.Label( new Rect( 20 , EditorHeight + 135 , 200 , 30 ) , splitedFile );
		
		// bottom panel 1
		int leftOffset = 360;
		GUI.DrawTexture(new Rect( leftOffset-5,EditorHeight+5,500,Screen.height-EditorHeight-5),menuBG);
		// sel_x stays null until InitProperties has found a selected object, so the panel appears
		// only for a non-empty selection.
		if ( sel_x != null && selectedObjects.Count > 0 ) {
			// show object properties
			string baseText = "Name : \n\n\n";
			baseText += "Rect : \n\n\n";
			baseText += "Texture : \n\n\n";
			GUI.Label( new Rect( leftOffset+5 , EditorHeight + 30 , 100 , 400 ) , baseText );
			GUI.Label( new Rect( leftOffset+185 , EditorHeight + 30 , 100 , 30 ) , "Index : " + selectedGuiIndex );

			sel_name = GUI.TextField( new Rect( leftOffset+60 , EditorHeight+25 , 80 , 30  ) , sel_name , 15 );
			// Clearing non-digit characters other than tab blanks them for the controls drawn
			// after this point in the same event, so the rect and texture fields accept digits
			// while the name field above them does not.
			char c = Event.current.character;
			if ( ( c < '0' || c > '9' ) && c != '\t' ) {
				Event.current.character = '\0';
			}

			// The previous texture text is kept so that an out-of-range entry can be undone; with
			// 30 textures, typing "45" puts the old text back and falls back to the old index.
			string prev = sel_texture;
			sel_x = GUI.TextField( new Rect( leftOffset+60 , EditorHeight + 70 , 40, 30 ) , sel_x , 5 );
			sel_y = GUI.TextField( new Rect( leftOffset+110 , EditorHeight + 70 , 40 , 30 ) , sel_y , 5 );
			sel_w = GUI.TextField( new Rect( leftOffset+160 , EditorHeight + 70 , 40 , 30 ) , sel_w , 5 );
			sel_h = GUI.TextField( new Rect( leftOffset+210 , EditorHeight + 70 , 40 , 30 ) , sel_h , 5 );
			sel_texture= GUI.TextField( new Rect( leftOffset+75 , EditorHeight + 115 , 40 , 30 ) , sel_texture , 5 );

			// Empty fields become "0", so clearing a field does not leave text that cannot be
			// parsed.
			sel_x = ConvertEmptyStringToZero( sel_x );
			sel_y = ConvertEmptyStringToZero( sel_y );
			sel_w = ConvertEmptyStringToZero( sel_w );
			sel_h = ConvertEmptyStringToZero( sel_h );

			sel_texture = ConvertEmptyStringToZero( sel_texture );
			// -1 means no usable index, as when a multi-selection shows "-"; the preview is then
			// hidden and OnObjectValueChanged leaves textures alone.
			int tex = -1;
			if ( !int.TryParse( sel_texture , out tex ) ) {
				tex = -1;
			}
			if ( tex >= textureArray.Length ) {
				if ( !int.TryParse( prev , out tex ) ) {
					tex = -1;
				}
				sel_texture = prev;
			}

			if ( tex >= 0 ) {
				if ( GUI.Button( new Rect( leftOffset+160 , EditorHeight + 110 , 60 , 60 ) , string.Empty ) ) {
					currentTexture = tex;
					// Scrolls the texture column so the chosen texture's row, one sidePanelWidth
					// tall, is at the top.
					textureScrollView.y = currentTexture * sidePanelWidth;
					SelectTool( 0 );
				}
				GUI.DrawTexture( new Rect( leftOffset+160 , EditorHeight + 110 , 60 , 60 ) , textureArray[ tex ] );
			}

			// GUI.changed is set when any control changed during this event, so every edit is
			// pushed to all selected objects at once.
			if ( GUI.changed ) {
				OnObjectValueChanged(tex);
			}
			
			if ( isChanged ) {
				GUI.color = Color.green;
			}
			if ( GUI.Button( new Rect( leftOffset + 280 , EditorHeight + 30 , 80 , 30 ) , "Revert" ) ) {
				RevertObjectState();
				InitProperties( selectedGuiIndex );
				isChanged = false;
			} else if ( GUI.Button( new Rect( leftOffset + 280 , EditorHeight + 80 , 80 , 30 ) , "Apply" ) || Input.GetKey( KeyCode.Space ) ) {
				if ( isChanged ) {
					Transform[] keys = new Transform[ selectedObjects.Count ];
					selectedObjects.Keys.CopyTo( keys , 0 );
					foreach ( Transform obj in keys ) {
						OnSelectObject( obj );
					}
					isChanged = false;
				}
			}
			GUI.color = Color.white;
			if ( GUI.Button( new Rect( leftOffset + 380 , EditorHeight + 30 , 80 , 30 ) , "Delete" ) ) {
				DeleteSelectedObject();
			} else if ( selectedObjects.Count == 1 && GUI.Button( new Rect( leftOffset + 380 , EditorHeight + 80 , 80 , 30 ) , "Copy" ) ) {
				int x = int.Parse( sel_x );
				int y = int.Parse( sel_y );
				int w = int.Parse( sel_w );
				int h = int.Parse( sel_h );

				GameObject obj = CreateBaseObject( new Rect( x + w , y , w , h ) , tex );
				selectedObjects.Clear();
				selectedCount = 0;
				OnSelectObject( obj.transform );
			}
		}

		// bottom panel 2
		leftOffset = 860;
		GUI.DrawTexture(new Rect( leftOffset,EditorHeight+5,120,Screen.height-EditorHeight-5),menuBG);

		// An empty style makes the tool buttons invisible, so only the icons drawn over them show.
		GUIStyle ds = new GUIStyle();

		for ( int i=0; i < toolIcon.Length; i++ ) {
			Rect toolRect = new Rect( leftOffset+10+(i*30) , EditorHeight+15 , 20 , 20 );
			if ( GUI.Button( toolRect , string.Empty , ds ) ) {
				SelectTool( i );
			}
			if ( selectedTool == i ) {
				GUI.color = Color.red;
			}
			GUI.DrawTexture( toolRect , toolIcon[ i ] );
			GUI.color = Color.white;
		}
		string strSnap = snap.ToString();
		string resSnap = GUI.TextField( new Rect( leftOffset + 10 , EditorHeight+80 , 40 , 20 ) , strSnap );
		// When the edited text does not parse, TryParse has already set snap to 0, so the old
		// value is restored from strSnap.
		if ( resSnap != strSnap && !int.TryParse( resSnap , out snap ) ) {
			snap = int.Parse( strSnap );
		}
		GUI.Label( new Rect( leftOffset+10 , EditorHeight+45 , 100 , 20 ) , toolText[ selectedTool ] );

		// layers
		Rect rectLayer = new Rect( 985 , EditorHeight+5 , Screen.width - 990 , Screen.height-EditorHeight-5 );
		GUI.BeginGroup( rectLayer );
		GUI.DrawTexture( new Rect( 0 , 0 , rectLayer.width , rectLayer.height ) , menuBG );
		Rect layerActionRect = new Rect( 0 ,0 , rectLayer.width , 35 );
		GUI.Label( layerActionRect , "Layers" );
		layerActionRect.y += layerActionRect.height;
		if ( layerObjects != null ) {
			foreach ( GameObject layer in layerObjects ) {
				GUI.color = Color.white;
				string state = GetLayerState( layer );
				if ( GUI.Button( new Rect( layerActionRect.x , layerActionRect.y , layerActionRect.height , layerActionRect.height ) , state ) ) {
					OnLayerStateChanged( layer , state );
				}
				if ( rootObject == layer ) {
					GUI.color = Color.green;
				}
				// A RectOffset with a negative left value shrinks the row from the left by its
				// height; with a 35-pixel row, the name button starts at x 35, just right of the
				// state button.
				if ( GUI.Button( new RectOffset( -Mathf.RoundToInt( layerActionRect.height ) , 0 , 0 , 0 ).Add( layerActionRect ) , layer.name ) ) {
					if ( rootObject != layer ) {
						rootObject = layer;
					}
				}
				layerActionRect.y += layerActionRect.height;
			}
		}
		GUI.EndGroup();
	}

	/// <summary>
	/// Returns "0" for an inactive layer and "0.5" when the layer is active and its first child's
	/// material alpha is below 1. Otherwise, including for an active empty layer, it returns "1".
	/// Only the first child is inspected.
	/// </summary>
	private string GetLayerState( GameObject layer ) {
		bool state = layer.active;
		if ( !state ) {
			return "0";
		} else if ( state && layer.transform.GetChildCount() > 0 ) {
			// childCount > 0 and active
			if ( layer.transform.GetChild( 0 ).renderer.material.color.a < 1f ) {
				// transparent
				return "0.5";
			}
		}
		return "1";
	}

	/// <summary>
	/// Each click moves a layer from shown ("1") to faded, with children at alpha 0.33 and state
	/// "0.5", then to hidden ("0"), then back to shown with opaque white children. An empty shown
	/// layer goes straight to hidden, because it has no child whose alpha could mark it as faded.
	/// </summary>
	private void OnLayerStateChanged( GameObject layer , string state ) {
		if ( state == "0" ) {
			layer.SetActiveRecursively( true );
			// update all childs to white color alpha
			for ( int i=0; i < layer.transform.GetChildCount(); i++ ) {
				layer.transform.GetChild(i).renderer.material.color = Color.white;
			}
		} else if ( state == "1" ) {
			if ( layer.transform.GetChildCount() == 0 ) {
				layer.SetActiveRecursively( false );
			}
			for ( int i=0; i < layer.transform.GetChildCount(); i++ ) {
				layer.transform.GetChild(i).renderer.material.color = new Color(1f,1f,1f,0.33f);
			}
		} else if ( state == "0.5" ) {
			layer.SetActiveRecursively( false );
		}
	}

	private string ConvertEmptyStringToZero( string str ) {
		if ( str.Length == 0 ) {
			return "0";
		}
		return str;
	}

	/// <summary>
	/// The fields hold each object's top-left corner in screen pixels with y downward, and this
	/// converts them to a centered localPosition with y upward. On a 1280x720 screen, x 100 and w
	/// 32 give loc.x = 100 - 640 + 16 = -524, and y 50 and h 20 give loc.y = -50 + 360 - 10 = 300.
	/// A field showing "-" fails to parse and leaves that axis of each object unchanged, so a
	/// multi-selection takes only the values it shares. Scale is read before position because the
	/// centering uses the new size.
	/// </summary>
	private void OnObjectValueChanged( int tex ) {
		foreach ( Transform key in selectedObjects.Keys ) {
			Vector3 loc = key.localPosition;
			Vector3 sc = key.localScale;

			int ww , hh;
			if ( int.TryParse( sel_w , out ww ) ) {
				sc.x = ww;
			}
			if ( int.TryParse( sel_h , out hh ) ) {
				sc.y = hh;
			}

			int px , py;
			if ( int.TryParse( sel_x , out px ) ) {
				loc.x = px-Screen.width*0.5f+sc.x*0.5f;
			}
			if ( int.TryParse( sel_y , out py ) ) {
				loc.y = (-py)+Screen.height*0.5f-sc.y*0.5f;
			}
			key.localPosition = loc;
			key.localScale = sc;
			if ( sel_name != "-" ) {
				key.gameObject.name = sel_name;
			}
			if ( tex >= 0 ) {
				key.renderer.material.mainTexture = textureArray[ tex ];
			}
		}
		isChanged = true;
	}

	/// <summary>
	/// Puts every selected object back to the snapshot taken when it was selected or last applied.
	/// </summary>
	private void RevertObjectState() {
		foreach ( Transform key in selectedObjects.Keys ) {
			ObjectData eo = selectedObjects[ key ] as ObjectData;
			key.localPosition = eo.pos;
			key.localScale = eo.scale;
			key.gameObject.name = eo.name;
			key.renderer.material.mainTexture = eo.texture;
		}
	}

	/// <summary>
	/// Adds the object to the selection or overwrites its snapshot with its current state; Apply
	/// relies on the overwrite.
	/// </summary>
	private void OnSelectObject( Transform child ) {
		ObjectData data = new ObjectData();
		data.pos = child.localPosition;
		data.scale = child.localScale;
		data.texture = child.renderer.material.mainTexture as Texture2D;
		data.name = child.gameObject.name;

		selectedObjects[ child ] = data;
	}

	/// <summary>
	/// Null fields hide the properties panel and let InitProperty take the next object's values as
	/// they are.
	/// </summary>
	private void ResetProperties() {
		sel_x = null;
		sel_y = null;
		sel_w = null;
		sel_h = null;
		sel_texture = null;
		sel_name = null;
	}

	/// <summary>
	/// Merges the selected objects' values into the fields; with an empty selection the fields stay
	/// null.
	/// </summary>
	private void InitProperties( int index ) {
		ResetProperties();
		foreach ( Transform key in selectedObjects.Keys ) {
			UpdatePropertiesForObject( key );
			isChanged = false;
		}
	}

	/// <summary>
	/// Inverse of OnObjectValueChanged: a center of (-524, 300) with scale 32x20 on a 1280x720
	/// screen gives x = round(-524 - 16 + 640) = 100 and y = -round(300 + 10 - 360) = 50. The name
	/// comes from the snapshot rather than the live object, and the texture index is looked up by
	/// name.
	/// </summary>
	private void UpdatePropertiesForObject( Transform child ) {
		ObjectData value = selectedObjects[ child ] as ObjectData;
		int actual_x = Mathf.RoundToInt( child.localPosition.x - child.localScale.x * 0.5f + Screen.width * 0.5f );
		int actual_y = -Mathf.RoundToInt( child.localPosition.y + child.localScale.y * 0.5f - Screen.height * 0.5f );
		int w = Mathf.RoundToInt( child.localScale.x );
		int h = Mathf.RoundToInt( child.localScale.y );
		
		int tex = FindTextureWithFilename( child.renderer.material.mainTexture.name );
		sel_x = InitProperty( sel_x , actual_x.ToString() );
		sel_y = InitProperty( sel_y , actual_y.ToString() );
		sel_w = InitProperty( sel_w , w.ToString() );
		sel_h = InitProperty( sel_h , h.ToString() );
		sel_texture = InitProperty( sel_texture , tex.ToString() );
		sel_name = InitProperty( sel_name , value.name );
	}

	/// <summary>
	/// The first value is taken as is, and a later value is kept only if it matches. Two objects at
	/// x 100 and x 132 therefore show "-".
	/// </summary>
	private string InitProperty( string prop , string strValue ) {
		if ( prop == null ) {
			return strValue;
		}
		if ( prop == strValue ) {
			return strValue;
		}
		return "-";
	}

	/// <summary>
	/// Exact name match; returns -1 when no texture has that name.
	/// </summary>
	private int FindTexture( string texName ) {
		for ( int i=0; i < textureArray.Length; i++ ) {
			if ( texName == textureArray[i].name ) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The comparisons are strict, so rectangles whose edges only touch still count as
	/// intersecting.
	/// </summary>
	private bool IsRectIntersect( Rect r1 , Rect r2 ) {
		if ( r1.x > r2.x+r2.width || r1.x+r1.width < r2.x ) {
			return false;
		}
		if ( r1.y > r2.y+r2.height || r1.y+r1.height < r2.y ) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// The objects are destroyed at the end of the frame. Clearing the table changes the count, so
	/// the next Update refreshes the fields.
	/// </summary>
	private void DeleteSelectedObject() {
		foreach( Transform key in selectedObjects.Keys ) {
			Destroy( key.gameObject );
		}
		selectedObjects.Clear();
	}

	private void SelectTool( int idx ) {
		selectedTool = idx;
		InitProperties( selectedGuiIndex );
	}

	/// <summary>
	/// Pressing the button starts a drag and releasing it ends one; in between, the first key the
	/// enumeration yields has its top-left corner moved to the cursor. Every other selected object
	/// shifts by the same delta, so the group keeps its layout. With Shift, the cursor is rounded
	/// to multiples of snap: x 37 with snap 16 gives round(2.31) * 16 = 32.
	/// </summary>
	private void OnMoveTool() {
		isMouseDown = false;
		if ( Input.GetMouseButtonDown( 0 ) ) {
			isDragObject = true;
		} else if ( Input.GetMouseButtonUp( 0 ) && isDragObject ) {
			isDragObject = false;
		} else if ( isDragObject ) {
			if ( Input.GetKey( KeyCode.LeftShift ) ) {
				finalSelectedRect.x = Mathf.RoundToInt( finalSelectedRect.x / snap  ) * snap;
				finalSelectedRect.y = Mathf.RoundToInt( finalSelectedRect.y / snap ) * snap;
			}
			Rect screenRect = ScreenToObjectRect( finalSelectedRect );
			Vector2 cursorPos = new Vector2( screenRect.x , screenRect.y );
			// The fields are rebuilt from scratch so they merge the moved positions.
			ResetProperties();
			bool first = true;
			Vector2 delta = Vector2.zero;
			foreach( Transform key in selectedObjects.Keys ) {
				Vector3 loc = key.localPosition;
				if ( first ) {
					float leftpos = cursorPos.x + key.localScale.x*0.5f;
					float toppos = cursorPos.y - key.localScale.y*0.5f;
					delta.x = leftpos - loc.x;
					delta.y = toppos - loc.y;
					first = false;
				}
				loc.x += delta.x;
				loc.y += delta.y;

				key.localPosition = loc;
				UpdatePropertiesForObject( key );
				isChanged = true;
			}
		}
	}

	/// <summary>
	/// Converts a top-left, y-down screen rectangle into a centered, y-up local rectangle. On a
	/// 1280x720 screen, (100, 50, 32, 20) becomes (-524, 300, 32, 20). A zero-size rectangle maps
	/// to the cursor point itself.
	/// </summary>
	private Rect ScreenToObjectRect( Rect screenRect ) {
		return new Rect( screenRect.x - Screen.width * 0.5f + screenRect.width * 0.5f , 
						 -screenRect.y + Screen.height*0.5f - screenRect.height*0.5f,
						 screenRect.width,
						 screenRect.height
						);
	}

	/// <summary>
	/// Names the new object with the running counter and places it in the active layer.
	/// </summary>
	private GameObject CreateBaseObject( Rect rect , int texIndex ) {
		return CreateBaseObject( rect , texIndex , (createIndex++).ToString() , rootObject );
	}

	private GameObject CreateBaseObject( Rect rect , int texIndex , string name ) {
		return CreateBaseObject( rect , texIndex , name , rootObject );
	}

	/// <summary>
	/// The rect is in screen style and is converted to a center and size, with a depth scale of 50.
	/// The object is parented before localPosition is set, so its position is relative to its layer
	/// and takes on the layer's depth.
	/// </summary>
	private GameObject CreateBaseObject( Rect rect , int texIndex , string name , GameObject parent ) {
		GameObject currentGUI = Instantiate( prefabBaseObject ) as GameObject;
		Rect objectRect = ScreenToObjectRect( rect );
		currentGUI.transform.localScale = new Vector3( objectRect.width , objectRect.height , 50 );
		currentGUI.transform.parent = parent.transform;
		currentGUI.transform.localPosition = new Vector3( objectRect.x , objectRect.y , 0f );

		Texture2D tex = textureArray[ texIndex ];
		currentGUI.renderer.material.mainTexture = tex;
		currentGUI.name = name;
		return currentGUI;
	}

	/// <summary>
	/// Pressing anchors the rectangle, because Update stops re-anchoring while isMouseDown is set.
	/// While the button is held, the size follows the cursor. On release, an object is created if
	/// the size is positive and the anchor lies inside the canvas.
	/// </summary>
	private void OnDrawTool() {
		if ( Input.GetMouseButtonDown( 0 ) ) {
			isMouseDown = true;
		}
		if ( Input.GetMouseButtonUp( 0 ) && isMouseDown ) {
			isMouseDown = false;
			dragRect.width = dragRect.height = 0;

			if ( finalSelectedRect.width > 0f && finalSelectedRect.height > 0f && dragRect.x < EditorWidth && dragRect.y < EditorHeight ) {
				CreateBaseObject( finalSelectedRect , currentTexture );
			}
		} else if ( isMouseDown ) {
			Vector2 dragSize = new Vector2( Input.mousePosition.x , Screen.height - Input.mousePosition.y )
					- new Vector2( dragRect.x , dragRect.y );
			// Shift stamps the texture at its own size: the anchor follows the cursor, and a 32x16
			// texture at zoomin 2 becomes 64x32 screen pixels, which is 32x16 grid cells.
			if ( Input.GetKey( KeyCode.LeftShift ) && currentTexture < textureArray.Length ) {
				Texture2D tex = textureArray[ currentTexture ];
				dragRect.x = Input.mousePosition.x;
				dragRect.y = Screen.height - Input.mousePosition.y;
				dragRect.width = tex.width * Mathf.Pow( 2f , zoomin-1 );
				dragRect.height = tex.height * Mathf.Pow( 2f , zoomin-1 );
			} else {
				dragRect.width = dragSize.x;
				dragRect.height = dragSize.y;
			}
		}
	}

	/// <summary>
	/// Selects under the cursor when the left button is released; it also clears isMouseDown so
	/// dragRect keeps following the cursor.
	/// </summary>
	private void OnSelectTool() {
		isMouseDown = false;
		if ( Input.GetMouseButtonUp( 0 ) ) {
			SelectGUIWithMouse();
		}
	}

	/// <summary>
	/// Pending edits are reverted first. Without Shift, the selection is replaced. Only the first
	/// child in hierarchy order that contains the cursor and is not yet selected is added, so
	/// repeated Shift-clicks on overlapping objects add them one at a time. The cursor is
	/// finalSelectedRect, in grid cells, compared against local positions; at zoomin 1 and grid 1 a
	/// cell is one pixel.
	/// </summary>
	private void SelectGUIWithMouse() {
		Rect screenRect = ScreenToObjectRect( finalSelectedRect );
		Vector2 cursorPos = new Vector2( screenRect.x , screenRect.y );

		RevertObjectState();
		if ( !Input.GetKey( KeyCode.LeftShift ) ) {
			selectedObjects.Clear();
			selectedCount = 0;
		}
		for ( int i=0; i < rootObject.transform.GetChildCount(); i++ ) {
			Transform child = rootObject.transform.GetChild( i );
			Rect childRect = new Rect( child.localPosition.x - child.localScale.x * 0.5f , 
										child.localPosition.y - child.localScale.y * 0.5f ,
										child.localScale.x , child.localScale.y );
			if ( !selectedObjects.ContainsKey( child ) && childRect.Contains( cursorPos ) ) {
				OnSelectObject( child );
				break;
			}
		}
	}

	/// <summary>
	/// While the button is held, each selected object's top-left corner stays fixed and its
	/// bottom-right corner follows the cursor. The resize applies only when the cursor is right of
	/// and below the top-left corner. For a center (0, 0) with scale 20x10 the corner is (-10, 5);
	/// a cursor at (30, -15) gives scale 40x20 and a new center of (10, -5).
	/// </summary>
	private void OnScaleTool() {
		isMouseDown = false;
		if ( Input.GetMouseButton( 0 ) ) {
			if ( Input.GetKey( KeyCode.LeftShift ) ) {
				finalSelectedRect.x = Mathf.RoundToInt( finalSelectedRect.x / snap ) * snap;
				finalSelectedRect.y = Mathf.RoundToInt( finalSelectedRect.y / snap ) * snap;
			}
			Rect screenRect = ScreenToObjectRect( finalSelectedRect );
			Vector2 cursorPos = new Vector2( screenRect.x , screenRect.y );
			
			ResetProperties();

			foreach( Transform key in selectedObjects.Keys ) {
				float width = cursorPos.x - ( key.localPosition.x - key.localScale.x * 0.5f );
				float height = cursorPos.y - ( key.localPosition.y + key.localScale.y * 0.5f );

				if ( width > 0f && height < 0f ) {
					Vector3 loc = key.localPosition;
					Vector3 sc = key.localScale;
					loc.x -= sc.x * 0.5f;
					loc.y += sc.y * 0.5f;

					sc.x = Mathf.RoundToInt( width );
					sc.y = -Mathf.RoundToInt( height );
					key.localScale = sc;
					
					loc.x += sc.x * 0.5f;
					loc.y -= sc.y * 0.5f;
					key.localPosition = loc;
					UpdatePropertiesForObject( key );
					isChanged = true;
				}
			}
		}
	}

	/// <summary>
	/// Keeps the view's top-left corner fixed across zoom levels. At zoomin 1 the size is H/2 and
	/// cam_pos is (0, 0). At zoomin 2 the size is H/4, backgroundScale is 0.5 and cam_pos is (-W/4,
	/// H/4), so the left edge stays at -W/2 and the top edge stays at H/2. The pan offset is then
	/// subtracted on x and added on y.
	/// </summary>
	private void UpdateCameraPosition() {
		Camera.main.orthographicSize = Screen.height / Mathf.Pow( 2f , zoomin );
		float backgroundScale = Camera.main.orthographicSize * 2f / Screen.height;
		cam_pos = new Vector3( (Screen.width-backgroundScale*Screen.width)*-0.5f , (Screen.height-backgroundScale*Screen.height)*0.5f , Camera.main.transform.position.z );
		Camera.main.transform.position = new Vector3( cam_pos.x - offsetx , cam_pos.y + offsety , cam_pos.z );
	}

	void Update () {
		if ( isDialogOpen ) {
			return;
		}

		float zoom = Input.GetAxis("Mouse ScrollWheel");
		// Zoom and the tools react only while the cursor is over the canvas; right-click selection
		// and panning work anywhere.
		if ( Input.mousePosition.x < EditorWidth && Screen.height - Input.mousePosition.y < EditorHeight ) {
			if ( zoom < 0f  ) {
				if ( -- zoomin < -1 ) {
					zoomin = -1;
				}
				Camera.main.orthographicSize = Screen.height / Mathf.Pow( 2f , zoomin );
				UpdateCameraPosition();
			} else if ( zoom > 0f ) {
				if ( ++ zoomin > 6 ) {
					zoomin = 6;
				}
				UpdateCameraPosition();
			}

			// Outside a draw drag, the anchor follows the cursor and has zero size, so the tools
			// see a single point.
			if ( !isMouseDown ) {
				dragRect.x = Input.mousePosition.x;
				dragRect.y = Screen.height - Input.mousePosition.y;
				dragRect.width = 0f;
				dragRect.height = 0f;
			}

			// do utils
			if ( selectedTool == 0 ) {
				OnDrawTool();
			} else if ( selectedTool == 1 ) {
				OnMoveTool();
			} else if ( selectedTool == 2 ) {
				OnScaleTool();
			}
		}

		// select gui
		if ( Input.GetMouseButtonUp(1) ) {
			SelectGUIWithMouse();
		}
		// move image with middle mouse
		if ( Input.GetMouseButtonDown( 2 ) ) {
			isMiddleMouseDown = true;
			offsetMousePos = Input.mousePosition;
			prev_offsetx = offsetx;
			prev_offsety = offsety;
		} else if ( Input.GetMouseButtonUp( 2 ) ) {
			isMiddleMouseDown = false;
			Vector3 delta = Input.mousePosition - offsetMousePos;
			if ( delta == Vector3.zero ) {
				offsetx = 0;
				offsety = 0;
				Vector3 loc = Camera.main.transform.position;
				loc.x = cam_pos.x - offsetx;
				loc.y = cam_pos.y + offsety;
				Camera.main.transform.position = loc;
			}
		}

		if ( isMiddleMouseDown ) {
			Vector3 delta = Input.mousePosition - offsetMousePos;
			offsetx = prev_offsetx + Mathf.RoundToInt( delta.x / snap  ) * snap;
			offsety = prev_offsety - Mathf.RoundToInt( delta.y / snap ) * snap;

			Vector3 loc = Camera.main.transform.position;
			loc.x = cam_pos.x - offsetx;
			loc.y = cam_pos.y + offsety;
			Camera.main.transform.position = loc;
		}
		if ( message_timer > 0 ) {
			message_timer -= Time.deltaTime;
		}

		// shortcuts, while no text field has the keyboard focus
		if ( GUIUtility.keyboardControl == 0 ) {
			if ( Input.GetKeyUp(KeyCode.Delete) ) {
				DeleteSelectedObject();
			} else if ( Input.GetKeyUp( KeyCode.R ) ) {
				SelectTool( 0 );
			} else if ( Input.GetKeyUp( KeyCode.M ) ) {
				SelectTool( 1 );
			} else if ( Input.GetKeyUp( KeyCode.S ) ) {
				SelectTool( 2 );
			}

			// sel_y grows downward, so the Down arrow adds to y.
			if ( Input.GetKeyUp( KeyCode.LeftArrow ) ) {
				NudgeSelectedGUI( -grid , 0 );
			} else if ( Input.GetKeyUp( KeyCode.RightArrow ) ) {
				NudgeSelectedGUI( grid , 0 );
			} else if ( Input.GetKeyUp( KeyCode.DownArrow ) ) {
				NudgeSelectedGUI( 0 , grid );
			} else if ( Input.GetKeyUp( KeyCode.UpArrow ) ) {
				NudgeSelectedGUI( 0 , -grid );
			}
		}

		// One check catches every way the selection count can change: the list, clicks, Delete and
		// Copy.
		if ( selectedObjects.Count != selectedCount ) {
			selectedCount = selectedObjects.Count;
			InitProperties( 0 );
		}

		// The time-scale change waits until the end of the frame through the coroutine; the checks
		// against the current scale keep a new coroutine from starting every frame once the value
		// matches.
		if ( isPauseTime && Time.timeScale > 0 ) {
			StartCoroutine( "SetTimeScale" , 0 );
		} else if ( !isPauseTime && Time.timeScale == 0 ) {
			StartCoroutine( "SetTimeScale" , 1 );
		}
	}

	/// <summary>
	/// After a load, layerObjects is null, so the layers are found again by their "Layer" tag in
	/// the loaded prefab and the first one found becomes the active layer.
	/// </summary>
	private void LateUpdate() {
		if ( isFrameByFrame ) {
			Time.timeScale = 0;
		}
		if ( layerObjects == null ) {
			layerObjects = GameObject.FindGameObjectsWithTag( "Layer" );
			rootObject = layerObjects[ 0 ];
		}
	}

	/// <summary>
	/// Waiting for the end of the frame applies the new scale after this frame has rendered.
	/// </summary>
	private IEnumerator SetTimeScale( float scale ) {
		yield return new WaitForEndOfFrame();
		Time.timeScale = scale;
	}

	/// <summary>
	/// With Shift, the position moves by snap and is rounded to a multiple of it: x 37, step +1 and
	/// snap 16 give round(53/16) * 16 = 48. Without Shift, it moves by one grid step. Both
	/// coordinates are clamped at 0, and the new value is applied with index -1 so textures stay
	/// unchanged.
	/// </summary>
	private void NudgeSelectedGUI( int x , int y ) {
		// A multi-selection with differing positions shows "-" and is not nudged.
		int px , py;
		if ( int.TryParse( sel_x , out px ) && int.TryParse( sel_y , out py ) ) {
			if ( Input.GetKey( KeyCode.LeftShift ) ) {
				px = Mathf.RoundToInt( ( px + x*snap ) * 1f / snap ) * snap;
				py = Mathf.RoundToInt( ( py + y*snap ) * 1f / snap ) * snap;
			} else {
				px += x;
				py += y;
			}
			if ( px < 0 ) {
				px = 0;
			}
			if ( py < 0 ) {
				py = 0;
			}
			sel_x = px.ToString();
			sel_y = py.ToString();
			OnObjectValueChanged( -1 );
		}
	}

	/// <summary>
	/// Builds a JSON object with one array per layer name. Each entry holds the child's local
	/// position, scale, name and texture name, and a "version" key is set to "1.0".
	/// </summary>
	private string GetSaveData() {
		Hashtable dataSave = new Hashtable();
		foreach ( GameObject node in layerObjects ) {
			ArrayList list = new ArrayList();
			for ( int i=0; i < node.transform.GetChildCount(); i++ ) {
				Transform obj = node.transform.GetChild( i );

				Hashtable data = new Hashtable();
				data[ "pos_x" ] = obj.transform.localPosition.x;
				data[ "pos_y" ] = obj.transform.localPosition.y;
				data[ "pos_z" ] = obj.transform.localPosition.z;
				data[ "scale_x" ] = obj.transform.localScale.x;
				data[ "scale_y" ] = obj.transform.localScale.y;
				data[ "scale_z" ] = obj.transform.localScale.z;
				data[ "name" ] = obj.gameObject.name;
				data[ "texture" ] = obj.renderer.material.mainTexture.name;
				list.Add( data );
			}
			dataSave[ node.name ] = list;
		}
		dataSave[ "version" ] = "1.0";
		return Json.Serialize( dataSave );
	}

	// open/save/new
	private void OnNewFile() {
		createIndex = 0;
		loadedPath = string.Empty;
		grid = 1;

		selectedObjects.Clear();
		selectedCount = 0;

		CreatePlayer();
	}

	/// <summary>
	/// Pauses time and replaces the player with a fresh instance that is disabled until Run. The
	/// camera stops following and returns to its unfollowed position.
	/// </summary>
	private void CreatePlayer() {
		// create player
		isPauseTime = true;
		Destroy( player );
		player = null;
		player = Instantiate( prefabPlayer ) as GameObject;
		player.SendMessage( "EnablePlayer" , false );
		Camera.main.SendMessage( "RemoveFollowTarget" );
		UpdateCameraPosition();
	}

	/// <summary>
	/// With an empty name, this only clears the dialog and mouse flags. Otherwise it loads the
	/// prefab through an editor-only call, instantiates it as the new LevelRoot and destroys the
	/// old layers. Setting layerObjects to null makes LateUpdate find them again by tag. Any
	/// exception, such as one from a missing asset, sets an error message instead, and the backup
	/// file loads without a status message.
	/// </summary>
	private void OnOpenFile( string filename ) {
		if ( !string.IsNullOrEmpty( filename ) ) {
			// clear data first
			OnNewFile();

			CameraFollow cf = Camera.main.GetComponent<CameraFollow>();
			try {
				GameObject asset = Resources.LoadAssetAtPath( "Assets/LevelData/" + filename + ".prefab" , typeof(GameObject) ) as GameObject;
				GameObject root = Instantiate( asset ) as GameObject;
				cf.ClearLayers();
				Destroy( levelRoot );
				levelRoot = root;
				levelRoot.name = "LevelRoot";
				foreach ( GameObject l in layerObjects ) {
					Destroy( l );
				}
				layerObjects = null;
				if ( filename != tempFile ) {
					file_status = "Load Completed!";
					message_timer = 5f;
				}
			} catch {
				file_status = "Error opening file.";
				message_timer = 5f;
			}

			ResetProperties();

			CreatePlayer();
		}
		isDialogOpen = false;
		isMouseDown = false;
	}

	/// <summary>
	/// Writes the whole LevelRoot hierarchy, with its layers and objects, as a prefab through the
	/// editor's PrefabUtility.
	/// </summary>
	private void OnSaveFile( string filename ) {
		PrefabUtility.CreatePrefab( "Assets/LevelData/" + filename + ".prefab" , levelRoot );
		isDialogOpen = false;
		isMouseDown = false;
	}

	/// <summary>
	/// A trailing ".png" is stripped before matching. An unknown name returns 0, not -1, so it
	/// displays as texture 0.
	/// </summary>
	private int FindTextureWithFilename( string file ) {
		if ( file.EndsWith( ".png" ) ) {
			file = file.Substring( 0 , file.Length - ".png".Length );
		}
		for ( int i=0; i < textureArray.Length; i++ ) {
			if ( textureArray[ i ].name == file ) {
				return i;
			}
		}
		return 0;
	}
}
