/*
 * Lays out a rich-text fragment, given as XML elements, as NGUI widgets under the child object
 * named content. BR elements end a row, TextNode elements become labels, TexNode elements become
 * atlas sprites and AniNode elements become animated sprites. appendText walks the elements in
 * order. A shared cursor (mOffsetX, mOffsetY, mLineNum, mLineHeight) records where the next item
 * goes, and AlignHeight re-seats the items of the current row whenever that row grows or ends. In
 * fixed style rows wrap at the widget's width and long text is split into one label per row; in
 * autoinc style only BR starts a row and the content panel's clip rect is enlarged to fit. Items
 * with a Callback attribute get a collider and click listener, and onClickObject finds the clicked
 * item by its generated name in mNodeHash and forwards its callback, hierarchy path and Param to
 * luahelper.callScript.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Xml;

/// <summary>
/// Sits on a widget object with a child named content. Items become children of content and are
/// positioned in its local space, with x growing to the right and rows growing downward as negative
/// local y.
/// </summary>
public class uirichstatic : MonoBehaviour
{
    /// <summary>
    /// One laid-out piece: a text segment for one row, a sprite or an animated sprite, with its
    /// place in content space and its click data.
    /// </summary>
    public class Node
    {
        public string mType;//node type
        public string mText;

        /// <summary>
        /// mX and mY are the item's top-left corner, measured right and down from the content
        /// origin; the widget is placed at negative mY.
        /// </summary>
        public float mX=0;
        public float mY=0;
        /// <summary>
        /// For text this is the sum of measured character widths, which can start below zero when
        /// underline tags are reserved.
        /// </summary>
        public float mWidth;//length,px
        public float mHeight;//height,px
        /// <summary>
        /// Height of the row the item sat on when it was last aligned; AlignHeight overwrites it as
        /// the row grows.
        /// </summary>
        public float mLineHeight;
        public int mFontSize;
        public int mColor;
        /// <summary>
        /// Row index that AlignHeight compares against to find the items of the current row.
        /// </summary>
        public int mLineNum;
        /// <summary>
        /// mCallback and mUserdata are passed to luahelper.callScript on click, and are set only
        /// for items that received a click listener.
        /// </summary>
        public string mCallback;
        public string mUserdata;
        /// <summary>
        /// Null only for a text segment destroyed before being listed, and such a node never
        /// reaches mNodeList, so listed nodes always have a control.
        /// </summary>
        public UIWidget mUICtrl=null;//ui control
    }

    /// <summary>
    /// Every placed item in insertion order, which is also row order; AlignHeight depends on that
    /// order and the count drives the rs names.
    /// </summary>
    ArrayList mNodeList=new ArrayList();
    /// <summary>
    /// Index of the row being filled.
    /// </summary>
    int mLineNum;
    /// <summary>
    /// Height of the tallest item on the current row so far; 0 right after a row ends.
    /// </summary>
    float mLineHeight=0;
    /// <summary>
    /// x where the next item starts on the current row.
    /// </summary>
    float mOffsetX=0;
    /// <summary>
    /// Top of the current row, as a positive distance down from the content origin.
    /// </summary>
    float mOffsetY=0;
    /// <summary>
    /// Maps each item's generated name (rs1, rs2, ...) to its Node so onClickObject can get back
    /// from the clicked object to its callback data.
    /// </summary>
    Hashtable mNodeHash=new Hashtable();//for lookup
    /// <summary>
    /// fixed wraps at the widget width; autoinc grows the clip rect. Any other value makes
    /// appendText parse the fragment and place nothing.
    /// </summary>
    public string mSizeStyle="fixed";

    /// <summary>
    /// Parent of all created items; its UIPanel clip rect is set by setContentSize and by autoinc
    /// layout.
    /// </summary>
    GameObject content;
    UIPanel contentPanel;
    /// <summary>
    /// Object whose UIScrollView receives drags from clickable items; null until setGrandContent
    /// runs.
    /// </summary>
    GameObject grandcontent;
    /// <summary>
    /// Needs a direct child named content, since the result of FindChild is dereferenced at once.
    /// </summary>
    void Awake()
    {
        content=transform.FindChild("content").gameObject;
        contentPanel=content.GetComponent<UIPanel>();
    }
    /// <summary>
    /// Only items created by later appendText calls are linked to this scroll view; items already
    /// placed keep what they were given.
    /// </summary>
    public void setGrandContent(string contentname)
    {
        grandcontent=windowfunction.getWindowObject(contentname);
    }
    /// <summary>
    /// Adds the fragment's elements after whatever is already laid out, continuing from the saved
    /// cursor; the fragment may hold several sibling elements.
    /// </summary>
    public void appendText(string xmlStr)
    {
        // One root makes several sibling elements a single document. Every child of Root is cast
        // to XmlElement, so a bare text or comment child makes the cast throw.
        xmlStr="<Root>"+xmlStr+"</Root>";
        UIWidget ctrl=GetComponent<UIWidget>();
        // In fixed style this width is the wrap limit; in autoinc it is the starting size that the
        // clip rect only grows from.
        float width=ctrl.width;
        float height=ctrl.height;
        XmlDocument xml=new XmlDocument();
        // With no resolver, DTDs and external entities named in the fragment are not fetched.
        xml.XmlResolver=null;

        xml.LoadXml(xmlStr);
        XmlNode xnRoot=xml.SelectSingleNode("Root");
        // An empty list means a fresh start, after clear or on first use, so the cursor is reset.
        // A call that placed nothing, such as one holding only BR, leaves the list empty, so the
        // next call discards its row advance.
        if(mNodeList.Count==0)
        {
            mLineNum=0;
            mLineHeight=0;
            mOffsetX=0;
            mOffsetY=0;
            mNodeHash.Clear();
        }
        if(mSizeStyle=="fixed")
        {
            XmlNodeList nodelist=xnRoot.ChildNodes;
            for(int i=0;i<nodelist.Count;++i)
            {
                XmlElement xitem=(XmlElement)(nodelist.Item(i));
                // The finished row is aligned before mLineNum moves on, so AlignHeight still
                // targets that row's nodes.
                if(xitem.Name=="BR")
                {
                    mOffsetX=0;
                    mOffsetY+=mLineHeight;
                    AlignHeight();
                    mLineNum++;
                    mLineHeight=0;
                }
                // The text is split into one UILabel per row. Each pass of the loop below fills
                // one row, starting from index j of s.
                if(xitem.Name=="TextNode")
                {
                    string s=xitem.GetAttribute("Text");
                    // FontSize is required: a missing attribute reads as an empty string and
                    // int.Parse throws.
                    int fontsize=int.Parse(xitem.GetAttribute("FontSize"));
                    string color=xitem.GetAttribute("Color");
                    string effect=xitem.GetAttribute("Effect");
                    // Effect defaults to 2 when absent or empty, and the number is cast straight
                    // to UILabel.Effect.
                    int eff=2;
                    if(string.IsNullOrEmpty(effect)==false)
                        eff=int.Parse(effect);
                    float r=1.0f,g=1.0f,b=1.0f;
                    if(color!=null&&color!=string.Empty)
                    {
                        // Color is three colon-separated floats, and fewer than three parts makes
                        // the indexing throw. Without Color the label is white.
                        string[] colorarray=color.Split(new char[]{':'});//r:g:b
                        r=float.Parse(colorarray[0]);
                        g=float.Parse(colorarray[1]);
                        b=float.Parse(colorarray[2]);
                    }
                    bool underline=false;
                    // Only the presence of the opening tag is checked. The tags stay in the text
                    // for the label's encoding support to interpret.
                    if(s.Contains("[u]"))//if has underline
                    {
                        underline=true;
                    }
                    // Makes the font rasterise these characters at this size so that
                    // GetCharacterInfo can report their widths.
                    baselogic.mFontObj.RequestCharactersInTexture(s,fontsize,FontStyle.Normal);
                    // The slots hold the widths of '[', 'u', ']' and '/', and are filled only when
                    // the text is underlined.
                    CharacterInfo[] allchar=new CharacterInfo[4];
                    //if has underline,reserve width for [u] and [/u]
                    if(underline==true)
                    {
                        if(!baselogic.mFontObj.GetCharacterInfo('[',out allchar[0],fontsize,FontStyle.Normal))
                        {
                            print("GetCharacterInfo Error");
                        }
                        if(!baselogic.mFontObj.GetCharacterInfo('u',out allchar[1],fontsize,FontStyle.Normal))
                        {
                            print ("GetCharacterInfo Error");
                        }
                        if(!baselogic.mFontObj.GetCharacterInfo(']',out allchar[2],fontsize,FontStyle.Normal))
                        {
                            print ("GetCharacterInfo Error");
                        }
                        if(!baselogic.mFontObj.GetCharacterInfo('/',out allchar[3],fontsize,FontStyle.Normal))
                        {
                            print ("GetCharacterInfo Error");
                        }
                    }
                    int j=0;
                    // Each pass creates one node for the part of s that fits on the current row,
                    // and the loop ends once all of s is consumed.
                    while(true)
                    {
                        Node node=new Node();
                        node.mFontSize=fontsize;
                        node.mX=mOffsetX;
                        node.mLineNum=mLineNum;
                        node.mY=mOffsetY;
                        // The row grows to at least this font size, and the node records the row
                        // height known so far.
                        if(mLineHeight<=node.mFontSize)
                        {
                            mLineHeight=node.mFontSize;
                        }
                        node.mHeight=node.mFontSize;
                        node.mLineHeight=mLineHeight;
                        GameObject go=new GameObject();
                        go.layer=baselogic.UILayer;
                        node.mUICtrl=go.AddComponent<UILabel>();
                        (node.mUICtrl as UILabel).transform.parent=content.transform;
                        (node.mUICtrl as UILabel).trueTypeFont=baselogic.mFontObj;
                        (node.mUICtrl as UILabel).text=s;
                        (node.mUICtrl as UILabel).overflowMethod=UILabel.Overflow.ClampContent;
                        (node.mUICtrl as UILabel).fontSize=node.mFontSize;
                        (node.mUICtrl as UILabel).color=new Color(r,g,b);
                        (node.mUICtrl as UILabel).supportEncoding=true;
                        (node.mUICtrl as UILabel).effectStyle=(UILabel.Effect)eff;
                        //reserve width for [u] and [/u]
                        if(underline==true)
                        {
                            // The width starts negative by the widths of '[', 'u' and ']'. The
                            // loop below measures those tag characters like any others, while the
                            // label treats them as markup.
                            node.mWidth-=allchar[0].width;
                            node.mWidth-=allchar[1].width;
                            node.mWidth-=allchar[2].width;
                        }

                        float cwidth=0;
                        StringBuilder ss=new StringBuilder(30);
                        // Characters below 128 count as half the font size, using integer
                        // division, plus 0.5: font size 21 gives 10 + 0.5 = 10.5. Characters above
                        // 8999 count as the full font size, and the rest are measured with the
                        // font.
                        float wordwidth=node.mFontSize;
                        float asciiwordwidth=node.mFontSize/2+0.5f;
                        while(j<s.Length)
                        {
                            CharacterInfo info;
                            char c=s[j];
                            // Line breaks are measured and shown as spaces, because rows are
                            // decided here and not by the label.
                            if(c=='\n')
                            {
                                c=' ';
                            }
                            if(c=='\r')
                            {
                                c=' ';
                            }
                            if(c<128)//ASCII char
                            {
                                cwidth=asciiwordwidth;
                            }
                            else
                            {
                                if(c>8999)//emoji
                                {
                                    cwidth=wordwidth;
                                }
                                else
                                {
                                    // A failed lookup only prints a message, and cwidth keeps the
                                    // previous character's width in this segment, or 0 at its
                                    // start.
                                    if(!baselogic.mFontObj.GetCharacterInfo(c,out info,(int)wordwidth,FontStyle.Normal))
                                    {
                                        print("GetCharacterInfo Error");
                                    }
                                    else
                                    {
                                        cwidth=info.width;
                                    }
                                }
                            }
                            // The row is full, so the row advances and this segment stops. When
                            // nothing was placed yet (j is 0), the empty label is destroyed and
                            // the node is dropped. A row still empty takes the character anyway.
                            if(mOffsetX+cwidth>width&&mOffsetX>0)
                            {
                                // Later segments begin at x 0, where the mOffsetX>0 guard lets
                                // their first character in. So only the first segment can end up
                                // empty, which happens when s starts on a row too full for its
                                // first character.
                                if(j==0)
                                {
                                    Destroy(go);
                                    node.mUICtrl=null;
                                }
                                // The finished row is aligned before mLineNum is incremented. This
                                // segment is listed afterwards and placed below with the row
                                // height it recorded at creation, which equals the finished row's
                                // height.
                                mOffsetX=0;
                                mOffsetY+=mLineHeight;
                                AlignHeight();
                                mLineNum++;
                                mLineHeight=0;
                                break;
                            }
                            ss.Append(c);
                            node.mWidth+=cwidth;//adjust node width
                            // The cursor follows the node's right edge, so a negative start from
                            // the underline reservation shifts it left as well.
                            mOffsetX=node.mX+node.mWidth;
                            j++;
                        }
                        node.mText=ss.ToString();
                        // For the segment holding the closing tag, the widths of "[", "u", "]"
                        // and "/" are subtracted. mOffsetX is then moved back to match.
                        if(node.mText.Contains("[/u]"))
                        {
                            node.mWidth-=allchar[0].width;
                            node.mWidth-=allchar[1].width;
                            node.mWidth-=allchar[2].width;
                            node.mWidth-=allchar[3].width;
                            mOffsetX=node.mX+node.mWidth;
                        }
                        // Null only for the empty first segment destroyed above; the loop then
                        // retries s from index 0 on the new row.
                        if(node.mUICtrl!=null)
                        {
                            (node.mUICtrl as UILabel).text=node.mText;
                            mNodeList.Add(node);
                            (node.mUICtrl as UILabel).transform.localPosition=new Vector2(node.mWidth/2+node.mX,-node.mY-node.mLineHeight+node.mHeight/2);
                            // Names follow the list count, so they restart at rs1 after clear. The
                            // name is the key in mNodeHash and the value onClickObject looks up.
                            node.mUICtrl.name="rs"+mNodeList.Count.ToString();
                            mNodeHash[node.mUICtrl.name]=node;
                            // Each segment of a clickable text gets its own collider and listener,
                            // carrying the same Callback and Param.
                            string callback=xitem.GetAttribute("Callback");
                            if(callback!=null&&callback!=string.Empty)
                            {
                                string param=xitem.GetAttribute("Param");
                                // A uievent component is added only when the object lacks one.
                                uievent ue=node.mUICtrl.gameObject.GetComponent<uievent>();
                                if(ue==null)
                                    node.mUICtrl.gameObject.AddComponent<uievent>();
                                // The collider spans the segment's measured width and the row
                                // height recorded so far, centred on the object, with zero depth.
                                BoxCollider bc=node.mUICtrl.gameObject.AddComponent<BoxCollider>();
                                bc.size=new Vector3(node.mWidth,node.mLineHeight);
                                UIEventListener listener=UIEventListener.Get(node.mUICtrl.gameObject);
                                if(listener!=null)
                                {
                                    node.mCallback=callback;
                                    node.mUserdata=param;
                                    // onClick is assigned, not added to, so it replaces any
                                    // earlier handler on this object.
                                    listener.onClick=onClickObject;
                                }
                                // Dragging a clickable item scrolls grandcontent's UIScrollView
                                // when setGrandContent ran before this appendText; otherwise no
                                // scroll view is set here.
                                UIDragScrollView dragscrollview=node.mUICtrl.gameObject.AddComponent<UIDragScrollView>();
                                if(grandcontent!=null)
                                {
                                    UIScrollView sv=grandcontent.GetComponent<UIScrollView>();
                                    if(sv!=null)
                                    {
                                        dragscrollview.scrollView=sv;
                                    }
                                }
                            }
                        }
                        // Once all of s is placed, the current row is realigned so that earlier
                        // items on it follow any height this text added.
                        if(j>=s.Length)
                        {
                            AlignHeight();
                            break;
                        }
                        //after '\n','[u]' disappear,insert again '[u]' to let underline render correctly
                        if(underline==true)
                        {
                            // s grows by three characters at j, so the next segment begins with
                            // them. Its negative starting width offsets their measured width, as
                            // with the first segment.
                            s=s.Insert(j,"[u]");
                        }
                    }
                }
                // A single atlas sprite at its native size. It can move to a new row but is never
                // split.
                if(xitem.Name=="TexNode")
                {
                    Node node=new Node();
                    string s=xitem.GetAttribute("Tex");
                    // Tex holds an atlas name and a sprite name separated by a colon; a value
                    // without a colon makes texture[1] throw.
                    string[] texture=s.Split(new char[]{':'});
                    GameObject go=new GameObject();
                    go.layer=baselogic.UILayer;
                    node.mUICtrl=go.AddComponent<UISprite>();
                    {
                        // Atlases are fetched through baselogic.getAtlas by the name given in the
                        // element.
                        UIAtlas spriteatlas=LoadAtlas(texture[0]);
                        (node.mUICtrl as UISprite).transform.parent=content.transform;
                        (node.mUICtrl as UISprite).spriteName=texture[1];
                        (node.mUICtrl as UISprite).atlas=spriteatlas;
                        (node.mUICtrl as UISprite).MakePixelPerfect();
                    }
                    // Size is read after MakePixelPerfect, so it is the sprite's native pixel
                    // size.
                    node.mWidth=(node.mUICtrl as UISprite).localSize.x;
                    node.mHeight=(node.mUICtrl as UISprite).localSize.y;
                    // Unlike text there is no empty-row check. A sprite wider than the box still
                    // starts a new row even at x 0, adding the current row height (0 if the row is
                    // empty) to mOffsetY.
                    if(node.mWidth+mOffsetX>width)//if beyond rect boundary,then
                    {
                        mOffsetX=0;
                        mOffsetY+=mLineHeight;
                        AlignHeight();
                        mLineNum++;
                        mLineHeight=0;
                        node.mX=mOffsetX;
                    }
                    else
                    {
                        node.mX=mOffsetX;
                    }
                    // The cursor moves past the sprite whether or not it wrapped.
                    mOffsetX+=node.mWidth;
                    node.mY=mOffsetY;
                    node.mLineNum=mLineNum;
                    if(mLineHeight<=node.mHeight)
                    {
                        mLineHeight=node.mHeight;
                    }
                    node.mLineHeight=mLineHeight;
                    mNodeList.Add(node);
                    // This call is the only thing that positions the sprite. It also re-seats
                    // earlier items on the row if the sprite made the row taller.
                    AlignHeight();
                    node.mUICtrl.name="rs"+mNodeList.Count.ToString();
                    mNodeHash[node.mUICtrl.name]=node;
                    string callback=xitem.GetAttribute("Callback");
                    if(callback!=null&&callback!=string.Empty)
                    {
                        string param=xitem.GetAttribute("Param");
                        uievent ue=node.mUICtrl.gameObject.GetComponent<uievent>();
                        if(ue==null)
                            node.mUICtrl.gameObject.AddComponent<uievent>();
                        BoxCollider bc=node.mUICtrl.gameObject.AddComponent<BoxCollider>();
                        bc.size=new Vector3(node.mWidth,node.mLineHeight);
                        UIEventListener listener=UIEventListener.Get(node.mUICtrl.gameObject);
                        if(listener!=null)
                        {
                            node.mCallback=callback;
                            node.mUserdata=param;
                            listener.onClick=onClickObject;
                        }
                        UIDragScrollView dragscrollview=node.mUICtrl.gameObject.AddComponent<UIDragScrollView>();
                        if(grandcontent!=null)
                        {
                            UIScrollView sv=grandcontent.GetComponent<UIScrollView>();
                            if(sv!=null)
                            {
                                dragscrollview.scrollView=sv;
                            }
                        }
                    }
                }
                // An animated sprite, laid out and wired like TexNode.
                if(xitem.Name=="AniNode")
                {
                    Node node=new Node();
                    string s=xitem.GetAttribute("AniTex");
                    // AniTex holds an atlas name and a frame-name prefix separated by a colon, and
                    // FPS must be an integer.
                    string[] atlasprefix=s.Split(new char[]{':'});
                    GameObject go=new GameObject();
                    go.layer=baselogic.UILayer;
                    UISpriteAnimation anima=go.AddComponent<UISpriteAnimation>();
                    anima.namePrefix=atlasprefix[1];
                    anima.framesPerSecond=int.Parse(xitem.GetAttribute("FPS"));
                    node.mUICtrl=anima.GetComponent<UISprite>();
                    {
                        // The first frame is the prefix followed by 1, and its native size fixes
                        // the item's layout size for every frame.
                        UIAtlas spriteatlas=LoadAtlas(atlasprefix[0]);
                        (node.mUICtrl as UISprite).transform.parent=content.transform;
                        (node.mUICtrl as UISprite).spriteName=atlasprefix[1]+"1";
                        (node.mUICtrl as UISprite).atlas=spriteatlas;
                        (node.mUICtrl as UISprite).MakePixelPerfect();
                    }
                    node.mWidth=(node.mUICtrl as UISprite).localSize.x;
                    node.mHeight=(node.mUICtrl as UISprite).localSize.y;
                    // Same wrap rule as TexNode, including the row advance at x 0.
                    if(node.mWidth+mOffsetX>width)//if beyond rect boundary,then
                    {
                        mOffsetX=0;
                        mOffsetY+=mLineHeight;
                        AlignHeight();
                        mLineNum++;
                        mLineHeight=0;
                        node.mX=mOffsetX;
                    }
                    else
                    {
                        node.mX=mOffsetX;
                    }
                    mOffsetX+=node.mWidth;
                    node.mY=mOffsetY;
                    node.mLineNum=mLineNum;
                    if(mLineHeight<=node.mHeight)
                    {
                        mLineHeight=node.mHeight;
                    }
                    node.mLineHeight=mLineHeight;
                    mNodeList.Add(node);
                    AlignHeight();
                    node.mUICtrl.name="rs"+mNodeList.Count.ToString();
                    mNodeHash[node.mUICtrl.name]=node;
                    string callback=xitem.GetAttribute("Callback");
                    if(callback!=null&&callback!=string.Empty)
                    {
                        string param=xitem.GetAttribute("Param");
                        uievent ue=node.mUICtrl.gameObject.GetComponent<uievent>();
                        if(ue==null)
                            node.mUICtrl.gameObject.AddComponent<uievent>();
                        BoxCollider bc=node.mUICtrl.gameObject.AddComponent<BoxCollider>();
                        bc.size=new Vector3(node.mWidth,node.mLineHeight);
                        UIEventListener listener=UIEventListener.Get(node.mUICtrl.gameObject);
                        if(listener!=null)
                        {
                            node.mCallback=callback;
                            node.mUserdata=param;
                            listener.onClick=onClickObject;
                        }
                        UIDragScrollView dragscrollview=node.mUICtrl.gameObject.AddComponent<UIDragScrollView>();
                        if(grandcontent!=null)
                        {
                            UIScrollView sv=grandcontent.GetComponent<UIScrollView>();
                            if(sv!=null)
                            {
                                dragscrollview.scrollView=sv;
                            }
                        }
                    }
                }
            }
        }
        else if(mSizeStyle=="autoinc")
        {
            // autoinc handles the same element kinds. Nothing wraps at the box width, only BR
            // starts a new row, and the clip rect is enlarged after each element.
            XmlNodeList nodelist=xnRoot.ChildNodes;
            for(int i=0;i<nodelist.Count;++i)
            {
                XmlElement xitem=(XmlElement)(nodelist.Item(i));
                if(xitem.Name=="BR")
                {
                    mOffsetX=0;
                    mOffsetY+=mLineHeight;
                    AlignHeight();
                    mLineNum++;
                    mLineHeight=0;
                }

                // The whole text becomes one label on the current row, however wide it gets.
                if(xitem.Name=="TextNode")
                {
                    string s=xitem.GetAttribute("Text");
                    int fontsize=int.Parse(xitem.GetAttribute("FontSize"));
                    string color=xitem.GetAttribute("Color");
                    string effect=xitem.GetAttribute("Effect");
                    int eff=2;
                    if(string.IsNullOrEmpty(effect)==false)
                        eff=int.Parse(effect);
                    float r=1.0f,g=1.0f,b=1.0f;
                    if(color!=null&&color!=string.Empty)
                    {
                        string[] colorarray=color.Split(new char[]{':'});//r:g:b
                        r=float.Parse(colorarray[0]);
                        g=float.Parse(colorarray[1]);
                        b=float.Parse(colorarray[2]);
                    }
                    bool underline=false;
                    if(s.Contains("[u]"))//if has underline
                    {
                        underline=true;
                    }
                    baselogic.mFontObj.RequestCharactersInTexture(s,fontsize,FontStyle.Normal);
                    CharacterInfo[] allchar=new CharacterInfo[4];
                    //if has underline,reserve width for [u] and [/u]
                    if(underline==true)
                    {
                        if(!baselogic.mFontObj.GetCharacterInfo('[',out allchar[0],fontsize,FontStyle.Normal))
                        {
                            print("GetCharacterInfo Error");
                        }
                        if(!baselogic.mFontObj.GetCharacterInfo('u',out allchar[1],fontsize,FontStyle.Normal))
                        {
                            print ("GetCharacterInfo Error");
                        }
                        if(!baselogic.mFontObj.GetCharacterInfo(']',out allchar[2],fontsize,FontStyle.Normal))
                        {
                            print ("GetCharacterInfo Error");
                        }
                        if(!baselogic.mFontObj.GetCharacterInfo('/',out allchar[3],fontsize,FontStyle.Normal))
                        {
                            print ("GetCharacterInfo Error");
                        }
                    }

                    int j=0;
                    CharacterInfo info;
                    // One node for the whole text; there is no per-row segment loop in this style.
                    Node node=new Node();
                    node.mFontSize=fontsize;
                    node.mX=mOffsetX;
                    node.mLineNum=mLineNum;
                    node.mY=mOffsetY;
                    if(mLineHeight<=node.mFontSize)
                    {
                        mLineHeight=node.mFontSize;
                    }
                    // As in fixed style, the node height is the font size.
                    node.mHeight=node.mFontSize;
                    node.mLineHeight=mLineHeight;
                    GameObject go=new GameObject();
                    go.layer=baselogic.UILayer;
                    node.mUICtrl=go.AddComponent<UILabel>();
                    (node.mUICtrl as UILabel).transform.parent=content.transform;
                    (node.mUICtrl as UILabel).trueTypeFont=baselogic.mFontObj;
                    (node.mUICtrl as UILabel).text=s;
                    (node.mUICtrl as UILabel).fontSize=node.mFontSize;
                    (node.mUICtrl as UILabel).color=new Color(r,g,b);
                    (node.mUICtrl as UILabel).supportEncoding=true;
                    (node.mUICtrl as UILabel).effectStyle = (UILabel.Effect)eff;
                    (node.mUICtrl as UILabel).overflowMethod=UILabel.Overflow.ClampContent;
                    //reserve width for [u] and [/u]
                    if(underline==true)
                    {
                        // Same underline reservation as in fixed style.
                        node.mWidth-=allchar[0].width;
                        node.mWidth-=allchar[1].width;
                        node.mWidth-=allchar[2].width;
                    }

                    StringBuilder ss=new StringBuilder(30);
                    float cwidth=0;
                    // Every character, ASCII included, is measured with the font at the node's
                    // font size.
                    while(j<s.Length)
                    {
                        char c=s[j];
                        if(c=='\n')
                            c=' ';
                        if(c=='\r')
                            c=' ';
                        // A failed lookup only prints a message.
                        if(!baselogic.mFontObj.GetCharacterInfo(c,out info,node.mFontSize,FontStyle.Normal))
                        {
                            print("GetCharacterInfo Error");
                        }
                        cwidth=info.width;
                        ss.Append(c);
                        node.mWidth+=cwidth;//adjust node width
                        mOffsetX=node.mX+node.mWidth;
                        j++;
                    }
                    // The last character's measured width is replaced by the full font size: font
                    // size 20 and a last width of 9 add 11. For empty text cwidth stays 0 and the
                    // width becomes 20. mOffsetX was set before this step and moves only if the
                    // branch below runs.
                    node.mWidth+=fontsize-cwidth;
                    node.mText=ss.ToString();
                    // The tag check looks at the original text rather than the built string.
                    if(s.Contains("[/u]"))
                    {
                        node.mWidth-=allchar[0].width;
                        node.mWidth-=allchar[1].width;
                        node.mWidth-=allchar[2].width;
                        node.mWidth-=allchar[3].width;
                        mOffsetX=node.mX+node.mWidth;
                    }
                    (node.mUICtrl as UILabel).text=node.mText;
                    mNodeList.Add(node);
                    (node.mUICtrl as UILabel).transform.localPosition=new Vector2(node.mWidth/2+node.mX,-node.mY-node.mLineHeight+node.mHeight/2);
                    // Realigns the current row, including this label, whose position was just set
                    // from the height known at creation.
                    AlignHeight();
                    node.mUICtrl.name="rs"+mNodeList.Count.ToString();
                    mNodeHash[node.mUICtrl.name]=node;
                    string callback=xitem.GetAttribute("Callback");
                    if(callback!=null&&callback!=string.Empty)
                    {
                        string param=xitem.GetAttribute("Param");
                        uievent ue=node.mUICtrl.gameObject.GetComponent<uievent>();
                        if(ue==null)
                            node.mUICtrl.gameObject.AddComponent<uievent>();
                        BoxCollider bc=node.mUICtrl.gameObject.AddComponent<BoxCollider>();
                        bc.size=new Vector3(node.mWidth,node.mLineHeight);
                        UIEventListener listener=UIEventListener.Get(node.mUICtrl.gameObject);
                        if(listener!=null)
                        {
                            node.mCallback=callback;
                            node.mUserdata=param;
                            listener.onClick=onClickObject;
                        }
                        UIDragScrollView dragscrollview=node.mUICtrl.gameObject.AddComponent<UIDragScrollView>();
                        if(grandcontent!=null)
                        {
                            UIScrollView sv=grandcontent.GetComponent<UIScrollView>();
                            if(sv!=null)
                            {
                                dragscrollview.scrollView=sv;
                            }
                        }
                    }
                }

                // No wrap check here: the sprite always goes at the cursor.
                if(xitem.Name=="TexNode")
                {
                    Node node=new Node();
                    string s=xitem.GetAttribute("Tex");
                    string[] texture=s.Split(new char[]{':'});
                    GameObject go=new GameObject();
                    go.layer=baselogic.UILayer;
                    node.mUICtrl=go.AddComponent<UISprite>();
                    {
                        UIAtlas spriteatlas=LoadAtlas(texture[0]);
                        (node.mUICtrl as UISprite).transform.parent=content.transform;
                        (node.mUICtrl as UISprite).spriteName=texture[1];
                        (node.mUICtrl as UISprite).atlas=spriteatlas;
                        (node.mUICtrl as UISprite).MakePixelPerfect();
                    }
                    node.mWidth=(node.mUICtrl as UISprite).localSize.x;
                    node.mHeight=(node.mUICtrl as UISprite).localSize.y;
                    // The sprite starts at the cursor whatever its width, and the row extends past
                    // the box if needed.
                    node.mX=mOffsetX;
                    mOffsetX+=node.mWidth;
                    node.mY=mOffsetY;
                    node.mLineNum=mLineNum;
                    if(mLineHeight<=node.mHeight)
                    {
                        mLineHeight=node.mHeight;
                    }
                    node.mLineHeight=mLineHeight;
                    mNodeList.Add(node);
                    AlignHeight();
                    node.mUICtrl.name="rs"+mNodeList.Count.ToString();
                    mNodeHash[node.mUICtrl.name]=node;
                    string callback=xitem.GetAttribute("Callback");
                    if(callback!=null&&callback!=string.Empty)
                    {
                        string param=xitem.GetAttribute("Param");
                        uievent ue=node.mUICtrl.gameObject.GetComponent<uievent>();
                        if(ue==null)
                            node.mUICtrl.gameObject.AddComponent<uievent>();
                        BoxCollider bc=node.mUICtrl.gameObject.AddComponent<BoxCollider>();
                        bc.size=new Vector3(node.mWidth,node.mLineHeight);
                        UIEventListener listener=UIEventListener.Get(node.mUICtrl.gameObject);
                        if(listener!=null)
                        {
                            node.mCallback=callback;
                            node.mUserdata=param;
                            listener.onClick=onClickObject;
                        }
                        UIDragScrollView dragscrollview=node.mUICtrl.gameObject.AddComponent<UIDragScrollView>();
                        if(grandcontent!=null)
                        {
                            UIScrollView sv=grandcontent.GetComponent<UIScrollView>();
                            if(sv!=null)
                            {
                                dragscrollview.scrollView=sv;
                            }
                        }
                    }
                }

                // An animated sprite placed like the autoinc TexNode.
                if(xitem.Name=="AniNode")
                {
                    Node node=new Node();
                    string s=xitem.GetAttribute("AniTex");
                    string[] atlasprefix=s.Split(new char[]{':'});
                    GameObject go=new GameObject();
                    go.layer=baselogic.UILayer;
                    UISpriteAnimation anima=go.AddComponent<UISpriteAnimation>();
                    anima.namePrefix=atlasprefix[1];
                    anima.framesPerSecond=int.Parse(xitem.GetAttribute("FPS"));
                    node.mUICtrl=anima.GetComponent<UISprite>();
                    {
                        UIAtlas spriteatlas=LoadAtlas(atlasprefix[0]);
                        (node.mUICtrl as UISprite).transform.parent=content.transform;
                        (node.mUICtrl as UISprite).spriteName=atlasprefix[1]+"1";
                        (node.mUICtrl as UISprite).atlas=spriteatlas;
                        (node.mUICtrl as UISprite).MakePixelPerfect();
                    }
                    node.mWidth=(node.mUICtrl as UISprite).localSize.x;
                    node.mHeight=(node.mUICtrl as UISprite).localSize.y;
                    node.mX=mOffsetX;
                    mOffsetX+=node.mWidth;
                    node.mY=mOffsetY;
                    node.mLineNum=mLineNum;
                    if(mLineHeight<=node.mHeight)
                    {
                        mLineHeight=node.mHeight;
                    }
                    node.mLineHeight=mLineHeight;
                    mNodeList.Add(node);
                    AlignHeight();
                    node.mUICtrl.name="rs"+mNodeList.Count.ToString();
                    mNodeHash[node.mUICtrl.name]=node;
                    string callback=xitem.GetAttribute("Callback");
                    if(callback!=null&&callback!=string.Empty)
                    {
                        string param=xitem.GetAttribute("Param");
                        uievent ue=node.mUICtrl.gameObject.GetComponent<uievent>();
                        if(ue==null)
                            node.mUICtrl.gameObject.AddComponent<uievent>();
                        BoxCollider bc=node.mUICtrl.gameObject.AddComponent<BoxCollider>();
                        bc.size=new Vector3(node.mWidth,node.mLineHeight);
                        UIEventListener listener=UIEventListener.Get(node.mUICtrl.gameObject);
                        if(listener!=null)
                        {
                            node.mCallback=callback;
                            node.mUserdata=param;
                            listener.onClick=onClickObject;
                        }
                        UIDragScrollView dragscrollview=node.mUICtrl.gameObject.AddComponent<UIDragScrollView>();
                        if(grandcontent!=null)
                        {
                            UIScrollView sv=grandcontent.GetComponent<UIScrollView>();
                            if(sv!=null)
                            {
                                dragscrollview.scrollView=sv;
                            }
                        }
                    }
                }//ani
                //need adjust
                //ctrl.width|height,content.panel
                bool needadjust=false;
                // Runs after every element. The clip rect only grows, to the cursor's x and to the
                // bottom of the current row.
                if(mOffsetX>width)
                {
                    // The int casts truncate, so an mOffsetX of 310.6 gives a width of 310.
                    width=(int)mOffsetX;
                    needadjust=true;
                }
                if(mOffsetY+mLineHeight>height)
                {
                    height=(int)(mOffsetY+mLineHeight);
                    needadjust=true;
                }
                if(needadjust)
                {
                    UIPanel panel=content.GetComponent<UIPanel>();
                    // The centre is placed half the width right and half the height down, so the
                    // rect starts at the content origin. Only the panel changes; the widget keeps
                    // its size.
                    panel.SetRect(width/2,-height/2,width,height);
                }
                // With a fractional bottom, such as 45.5 truncated to 45, this test is still true
                // and the same rect is applied again.
                if(mOffsetY+mLineHeight>height)
                {
                    UIPanel panel=content.GetComponent<UIPanel>();
                    panel.SetRect(width/2,-height/2,width,height);
                }
            }
        }
    }

    /// <summary>
    /// Walks back from the newest node over the nodes of row mLineNum, stopping at the first node
    /// of an earlier row, and gives each the current mLineHeight. Callers ending a row call it
    /// before incrementing mLineNum.
    /// </summary>
    void AlignHeight()
    {
        for(int i=mNodeList.Count-1;i>=0;i--)
        {
            Node node=mNodeList[i] as Node;
            if(node.mLineNum!=mLineNum)
            {
                break;
            }
            node.mLineHeight=mLineHeight;
            // x is the node's horizontal middle. y, for a widget centred on its position, puts the
            // node's bottom on the row's bottom at -mY - mLineHeight: mY 0, row height 40 and a
            // 20-high label give -40 + 10 = -30.
            node.mUICtrl.transform.localPosition=new Vector2(node.mWidth/2+node.mX,-node.mY-mLineHeight+node.mHeight/2);//adjust height
        }
    }
    /// <summary>
    /// Clearing first empties the list, so appendText resets the cursor before laying out.
    /// </summary>
    public void setText(string xmlStr)
    {
        clear();
        appendText(xmlStr);
    }
    /// <summary>
    /// Resizes the widget, the content clip rect (top-left at the origin) and the root collider.
    /// Existing items are not laid out again, and a BoxCollider on this object is required.
    /// </summary>
    public void setContentSize(int width,int height)
    {
        UIWidget ctrl=GetComponent<UIWidget>();
        ctrl.width=width;
        ctrl.height=height;
        UIPanel ctpanel=content.GetComponent<UIPanel>();
        ctpanel.SetRect(width/2f,-height/2f,width,height);

        // In fixed style the collider covers the whole box, its centre offset half the size right
        // and down; in any other style it is collapsed to zero.
        if(mSizeStyle=="fixed")
        {
            BoxCollider bc=base.gameObject.GetComponent<BoxCollider>();
            bc.size=new Vector3(width,height,1);
            bc.center=new Vector3(width/2f,-height/2f);
        }
        else
        {
            BoxCollider bc=base.gameObject.GetComponent<BoxCollider>();
            bc.size=new Vector3(0,0,0);
            bc.center=new Vector3(0,0,0);
        }
    }
    /// <summary>
    /// Changes the style for later appendText calls and resizes the root collider from the widget's
    /// current size; items already placed stay where they are.
    /// </summary>
    public void setStyle(string style)
    {
        UIWidget ctrl=GetComponent<UIWidget>();
        float width=ctrl.width;
        float height=ctrl.height;
        mSizeStyle=style;
        if(mSizeStyle=="fixed")
        {
            BoxCollider bc=base.gameObject.GetComponent<BoxCollider>();
            bc.size=new Vector3(width,height,1);
            bc.center=new Vector3(width/2,-height/2,0);
        }
        else
        {
            BoxCollider bc=base.gameObject.GetComponent<BoxCollider>();
            bc.size=new Vector3(0,0,0);
            bc.center=new Vector3(0,0,0);
        }
    }
    /// <summary>
    /// Destroys every item's object and empties the list and the lookup table. The cursor fields
    /// are left as they are; the next appendText resets them because the list is empty.
    /// </summary>
    public void clear()
    {
        mNodeHash.Clear();
        for(int i=0;i<mNodeList.Count;i++)
        {
            Node node=(Node)mNodeList[i];
            if(node.mUICtrl!=null)
            {
                // Unity destroys these objects at the end of the frame, so they still exist until
                // then.
                GameObject.Destroy(node.mUICtrl.gameObject);
            }
        }
        mNodeList.Clear();
    }
    /// <summary>
    /// Builds the clicked object's full hierarchy path, topmost ancestor first and ending in its rs
    /// name. The node's Callback, that path and its Param are passed to luahelper.callScript.
    /// </summary>
    public void onClickObject(GameObject obj)
    {
        string path=obj.name;
        GameObject parent=obj;
        while(parent.transform.parent!=null)
        {
            parent=parent.transform.parent.gameObject;
            path=parent.name+"/"+path;
        }
        // The lookup uses only the object's name, so obj must be an item this instance created
        // since its last clear.
        Node node=(Node)mNodeHash[obj.name];
        luahelper.callScript(node.mCallback,path,node.mUserdata);
    }

    /// <summary>
    /// Bottom of the current row, which is the total content height. Finished rows of 24 and 30
    /// followed by a current row of 20 give 54 + 20 = 74.
    /// </summary>
    public float getHeight()
    {
        return mOffsetY+mLineHeight;
    }
    /// <summary>
    /// After any row break this reports the widget's width; on a single row it reports the cursor
    /// x, the width that row uses.
    /// </summary>
    public float getWidth()
    {
        if(mLineNum>0)
        {
            UIWidget ctrl=GetComponent<UIWidget>();
            return ctrl.width;
        }
        return mOffsetX;
    }
    UIAtlas LoadAtlas(string fileName)
    {
        return  baselogic.getAtlas(fileName);
    }
}
