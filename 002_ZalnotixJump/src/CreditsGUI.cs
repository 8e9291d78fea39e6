/*
 * Shows a credits list that scrolls by itself and loops back to the top. Start adds one localized
 * heading per entry with its names below it, pads both ends with blank entries, and turns
 * scrollSpeed into a fraction of the list per second. Update then advances ScrollPosition each
 * frame. Pressing or dragging the list pauses the scroll, and releasing resumes it. Closing, by
 * the button or the back handler set in Awake, destroys the panel, clears that handler and raises
 * OnClose.
 */
using System;


using UnityEngine;

public class CreditsGUI : MonoBehaviour
{
    public Action OnClose;
    
    /// <summary>
    /// Static reference to the list of the instance that last ran Awake.
    /// </summary>
    public static UIScrollList SL_CREDITS;
    public UIScrollList sL_Credits;
    public GameObject pLiCredits;
    public SpriteText lbl_WindowName;
    public UIButton btn_Close;
    
    private bool canMove = true;
    /// <summary>
    /// Starts in list-content units and is divided into a fraction of ScrollPosition per second in
    /// Start.
    /// </summary>
    private float scrollSpeed = 77.5f;

    void Awake()
    {
        btn_Close.SetInputDelegate(OnBtn_CloseInput);
        
        // close is registered as the back handler, and close clears it again.
        GuiManagerExtra.OnBackPressed = close;
        
        sL_Credits.SetInputDelegate(OnLic_Input);
        SL_CREDITS = sL_Credits;
    }
    
    void Start()
    {
        Localize();

        AddEntry(string.Empty, new string[] {"\n\n\n\n\n\n\n\n\n\n\n\n\n\n"}); //start with a clean bg
        
        AddEntry("CREDITS_developed_by", new string[] {"Zalderex Games Ltd."});
        AddEntry("CREDITS_producer",  new string[] { "Avery Sample", "Blake Example" });
        AddEntry("CREDITS_project_manager", new string[] { "Casey Placeholder" });
        AddEntry("CREDITS_designer", new string[] { "Dana Mockwell" } );
        AddEntry("CREDITS_programmers",  new string[] { "Elliot Rowan Testa", "Finley Demo", "Glen Sample", "Harper Example" });
        AddEntry("CREDITS_lead_artist",  new string[] { "Jordan Placeholder" });
        AddEntry("CREDITS_artists",  new string[] { "Kendall Mockwell", "Logan Testa" });
        AddEntry("CREDITS_sound", new string[] { "Morgan Demo" });
        AddEntry("CREDITS_lead_qa",  new string[] { "Noel Sample" });
        AddEntry("CREDITS_qa_team",  new string[] { "Parker Example", "Quinn Placeholder",
                                                "Riley Mockwell", "Sawyer Testa",
                                                "Taylor Demo", "Emery Sample" });
        AddEntry("CREDITS_special_thanks",  new string[] { "Reese Skyler Example",
                                                    "Sage Placeholder", "Hayden Mockwell", "\n\n" });
        
        AddEntry("CREDITS_produced_by", new string[] {" "});
        AddEntry("CREDITS_production", new string[] { "Jules Testa", "Kai Demo" });
        AddEntry("CREDITS_qa", new string[] { "Lane Sample" });
        AddEntry("CREDITS_submission", new string[] { "Milo Example" });
        AddEntry("CREDITS_marketing", new string[] { "Nico Placeholder" });
        AddEntry("CREDITS_analytics", new string[] { "Oakley Mockwell","Peyton Testa" });
        AddEntry("CREDITS_special_thanks", new string[] { "Remy Demo", "Shay Sample",
                                                        "Tatum Example", "Arden Placeholder", "Bailey Mockwell",
                                                        "Cameron Testa", "Devon Demo",
                                                        "Ellis Sample", "\n\n" });
        
        AddEntry("CREDITS_BNGR", new string[] {" "});
        AddEntry("CREDITS_qa", new string[] { "Frankie Example", "Gray Placeholder", "Hollis Mockwell", "Ira Testa",
                                            "Jesse Demo", "Kerry Lee Sample", "Lou Marlow Example",
                                            "Merritt Placeholder", "Nova Mockwell", "Ollie Testa", "Perry Demo",
                                            "Robin Sample", "Sam Example" });

        AddEntry(string.Empty, new string[] {"\n\n\n\n\n\n\n\n\n\n\n\n\n\n"}); //make sure not stray text is shown at the end of the list
        // Divided only after all entries are added, so the extents are final: 77.5 over extents of
        // 775 gives 0.1, a full pass in ten seconds.
        scrollSpeed /= sL_Credits.ContentExtents;
    }

    // Update is called once per frame
    void Update ()
    {
        if (canMove)
        {
            float updatedPos = sL_Credits.ScrollPosition + Time.deltaTime * scrollSpeed;
            // Wraps past the end so the list restarts from the top; 0.98 plus 0.05 becomes 0.03.
            if (updatedPos > 1.0f)
                updatedPos -= 1;
            
            sL_Credits.ScrollPosition = updatedPos;
        }
    }
    
    private void Localize()
    {
        lbl_WindowName.Text = "CREDITS".Localize();
    }
    
    private void AddEntry(string title, params string[] @params)
    {
        GameObject liGO = Instantiate(pLiCredits) as GameObject;
        LiCredits li = liGO.GetComponent<LiCredits>();
        // Empty titles skip localization, so the padding entries get no heading.
        li.SetInfo(string.IsNullOrEmpty(title) ? string.Empty : title.Localize(), @params);
        sL_Credits.AddItem(liGO);
    }

    private void OnLic_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            // Pressing or dragging stops the auto-scroll so Update does not move the list under
            // the user's finger.
            case POINTER_INFO.INPUT_EVENT.PRESS:
            case POINTER_INFO.INPUT_EVENT.DRAG:
                canMove = false;
                break;
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            // Every way a touch can end, including release outside the list, resumes scrolling.
            case POINTER_INFO.INPUT_EVENT.TAP:
            case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
                canMove = true;
                break;
        }
	}

    private void OnBtn_CloseInput(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
        case POINTER_INFO.INPUT_EVENT.TAP:
            SoundPlayer.Play(SoundPlayer.eGUISound.tap);//play sound
            this.close();
            break;
        }      
    }

    private void close()
    {
        // Destroy takes effect at the end of the frame, so the handler reset and OnClose below
        // still run.
        GameObject.Destroy(this.gameObject);
        GuiManagerExtra.OnBackPressed = null;
        if(OnClose != null)
            OnClose();
    }
}
