using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// TextMeshEx: Extends Unity's TextMesh with multi-line and auto-wrapping support.
/// Features:
/// - Multi-line text rendering with automatic word wrapping
/// - Rich text tag support (size, color, etc.)
/// - Different font sizes for ASCII and wide characters
/// - Automatic text width measurement and wrapping
/// - Editor-only visualization of wrap width
/// - Performance optimized with change detection
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
public class TextMeshEx : MonoBehaviour
{
    public TextMesh textMesh;
    public string text;
    public int nonUTF8FontSize;
    public int UTF8FontSize;
    private int preFontSize = 0;
    private int preUTF8FontSize = 0;
    public bool multiLine;
    private bool preMultiLine = false;

    public float width = 1f;
    /// <summary>
    /// Differs from width so the first Update always rebuilds the mesh.
    /// </summary>
    private float preWidth = 2f;
    protected static TextMesh textRuler = null;

    // Word representation for text processing.
    private class Word
    {
        public enum WordType
        {
            wideChar,    // Non-ASCII characters
            asciiChar,   // ASCII text
            newline,     // <p> tag
            tagStart,    // <size=...>, <color=...>
            tagEnd       // </size>, </color>
        };

        public string content;
        public WordType type;

        public Word(string content, WordType type)
        {
            this.content = content;
            this.type = type;
        }
    }

    readonly string[] allowedTags = new string[] { "size", "color" };
    private string preText = string.Empty;

    // Helper accessors.
    public Renderer renderer
    {
        get { return GetComponent<Renderer>(); }
    }

    public Color color
    {
        get { return textMesh.color; }
        set { textMesh.color = value; }
    }

    /// <summary>
    /// MonoBehaviour Start lifecycle method.
    /// </summary>
    private void Start()
    {
        initialize();
    }

    /// <summary>
    /// Initialize the text mesh component with proper settings.
    /// </summary>
    private void initialize()
    {
        textMesh = GetComponent<TextMesh>();
        // Font size 0 lets the inline size tags set every glyph size.
        textMesh.fontSize = 0;
        textMesh.richText = true;
    }

    /// <summary>
    /// Debug visualization: Draws the wrap width as a green line in editor.
    /// </summary>
    private void OnDrawGizmosSelected ()
    {
        // Only show debug visualization if this is a multi-line text mesh
        if (!multiLine)
        {
            return;
        }

        if(textMesh == null || !renderer.enabled)
        {
            return;
        }

        // Calculate the start position based on text anchor.
        Vector3 startPoint;
        if(textMesh.anchor == TextAnchor.LowerLeft || textMesh.anchor == TextAnchor.MiddleLeft || textMesh.anchor == TextAnchor.UpperLeft)
        {
            startPoint = transform.position;
        }
        else if(textMesh.anchor == TextAnchor.LowerCenter || textMesh.anchor == TextAnchor.MiddleCenter || textMesh.anchor == TextAnchor.UpperCenter)
        {
            startPoint = transform.position - width/2 * Vector3.right;
        }
        else
        {
            startPoint = transform.position - width * Vector3.right;
        }

        // Draw the wrap width line.
        Debug.DrawLine(startPoint, startPoint + width * Vector3.right, Color.green);
    }

    /// <summary>
    /// Update method that only processes text when a parameter has changed.
    /// </summary>
    private void Update()
    {
        // Rebuilds only when an input changed since the last build.
        if(text == preText && nonUTF8FontSize == preFontSize && UTF8FontSize == preUTF8FontSize && multiLine == preMultiLine && width == preWidth)
        {
            // No changes, skip processing.
            return;
        }

        forceUpdate();
    }

    /// <summary>
    /// Externally set text and trigger update.
    /// </summary>
    public void setText(string text)
    {
        this.text = text;
        forceUpdate();
    }

    /// <summary>
    /// Force update the text mesh with current parameters.
    /// </summary>
    public void forceUpdate()
    {
        if (textMesh == null)
        {
            initialize();
        }

        preText = text;
        preFontSize = nonUTF8FontSize;
        preUTF8FontSize = UTF8FontSize;
        preMultiLine = multiLine;
        preWidth = width;

        textMesh.text = sizedText(text);
    }

    /// <summary>
    /// Public accessor for text width measurement.
    /// </summary>
    public float getTextWidth()
    {
        if (textMesh != null)
        {
            return textMesh.GetComponent<Renderer>().bounds.size.x;
        }
        return 0;
    }

    /// <summary>
    /// Public accessor for text height measurement.
    /// </summary>
    public float getTextHeight()
    {
        if (textMesh != null)
        {
            return textMesh.GetComponent<Renderer>().bounds.size.y;
        }
        return 0;
    }

    /// <summary>
    /// Core text processing: parses input text, handles formatting tags, and wraps lines.
    /// </summary>
    private string sizedText(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }

        // Parse input text into words/tags.
        List<Word> wordList = splitWord(input);

        // Check for non-empty content.
        int startIndex = wordList.FindIndex(x => x.type == Word.WordType.asciiChar || x.type == Word.WordType.wideChar);
        if (startIndex < 0)
        {
            return string.Empty;
        }

        string result = string.Empty;
        bool skipTag = false;
        float tempWidth = 0f;

        string temp;
        float tWidth;
        List<string> formatTagStart = new List<string>();
        List<string> formatTagEnd = new List<string>();

        // Process each word/tag.
        for (startIndex = 0; startIndex < wordList.Count; startIndex++)
        {
            Word word = wordList[startIndex];
            temp = string.Empty;
            tWidth = 0f;

            if (word.type == Word.WordType.asciiChar)
            {
                // Apply formatting for non-UTF8 characters.
                if (skipTag == false)
                {
                    temp += sizeString(nonUTF8FontSize);
                    temp += getFormatTagStarts(formatTagStart);
                }

                temp += word.content;
                // Tags are opened before a run of same-type words and closed only after its last
                // word, so consecutive words share one size span.
                skipTag = startIndex == wordList.Count - 1 ? skipTag = false : wordList[startIndex + 1].type == word.type;
                if (skipTag == false)
                {
                    temp += getFormatTagEnds(formatTagEnd);
                    temp += "</size>";
                }
                // Widths are measured only for wrapping; single-line text skips the ruler
                // entirely.
                tWidth = multiLine ? measure(word) : 0f;
            }
            else if (word.type == Word.WordType.wideChar)
            {
                // Apply formatting for UTF8 characters.
                if (skipTag == false)
                {
                    temp += sizeString(UTF8FontSize);
                    temp += getFormatTagStarts(formatTagStart);
                }

                temp += word.content;
                skipTag = startIndex == wordList.Count - 1 ? skipTag = false : wordList[startIndex + 1].type == word.type;
                if (skipTag == false)
                {
                    temp += getFormatTagEnds(formatTagEnd);
                    temp += "</size>";
                }
                tWidth = multiLine ? measure(word) : 0f;
            }
            else if (word.type == Word.WordType.newline)
            {
                temp += "\n";
                // A <p> resets the running line width, since it ends the line itself.
                tempWidth = 0f;
            }
            else if (word.type == Word.WordType.tagStart)
            {
                pushFormatTag(formatTagStart, formatTagEnd, word.content);
            }
            else if (word.type == Word.WordType.tagEnd)
            {
                popFormatTag(formatTagStart, formatTagEnd, word.content);
            }

            // Word wrapping: check if adding would exceed width.
            if (multiLine && (tempWidth + tWidth >= width))
            {
                result += "\n";
                result += temp;
                tempWidth = tWidth;
            }
            else
            {
                result += temp;
                tempWidth += tWidth;
            }
        }

        return result;
    }

    /// <summary>
    /// Build opening tags string from the tag stack.
    /// </summary>
    private string getFormatTagStarts(List<string> tagStart)
    {
        string temp = string.Empty;
        for (int i = 0; i < tagStart.Count; i++)
        {
            temp += tagStart[i];
        }
        return temp;
    }

    /// <summary>
    /// Build closing tags string in reverse order.
    /// </summary>
    private string getFormatTagEnds(List<string> tagEnd)
    {
        string temp = string.Empty;
        for (int i = tagEnd.Count - 1; i >= 0; --i)
        {
            temp += tagEnd[i];
        }
        return temp;
    }

    private void pushFormatTag(List<string> tagStart, List<string> tagEnd, string tag)
    {
        int sizeEndPos = tag.IndexOf("=");
        sizeEndPos = sizeEndPos > 0 ? sizeEndPos : Int32.MaxValue;
        int tagEndPos = tag.IndexOf(">");
        // Keeps the tag name up to "=" or ">", so "<color=red>" closes with "</color>".
        string tagEndTag = "</" + tag.Substring(1, (tagEndPos > sizeEndPos ? sizeEndPos : tagEndPos) - 1) + ">";
        tagStart.Add(tag);
        tagEnd.Add(tagEndTag);
    }

    private void popFormatTag(List<string> tagStart, List<string> tagEnd, string tag)
    {
        // Closing removes the first matching open tag; an unmatched closing tag is dropped.
        int index = tagEnd.FindIndex(x => x == tag);
        if (index >= 0)
        {
            tagStart.RemoveAt(index);
            tagEnd.RemoveAt(index);
        }
    }

    /// <summary>
    /// Check if string contains CJK or multi-byte characters.
    /// </summary>
    private bool isWideChar(string input)
    {
        // Any character encoding to more than one UTF-8 byte counts as wide, so accented Latin
        // letters also use UTF8FontSize.
        if (System.Text.Encoding.UTF8.GetBytes(input).Length != 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Wrap number in size tag.
    /// </summary>
    private string sizeString(int size)
    {
        return string.Format("<size={0}>", size);
    }

    /// <summary>
    /// Parse input text into tokenized words and tags.
    /// </summary>
    private List<Word> splitWord(string input)
    {
        List<Word> wordList = new List<Word>();
        // Callers must pass a non-empty string; sizedText guards this.
        string word = input[0].ToString();
        bool preType = isWideChar(input[0].ToString());
        bool check;

        for (int i = 1; i < input.Length; i++)
        {
            check = isWideChar(input[i].ToString());
            
            // Each wide character becomes its own word, so wrapping can break between any two of
            // them.
            if (check)
            {
                // Wide char detected.
                addWord(wordList, word);
                word = input[i].ToString();
                preType = true;
            }
            else
            {
                if (preType == true)
                {
                    addWord(wordList, word);
                    word = input[i].ToString();
                }
                else if (input[i] == '<')
                {
                    addWord(wordList, word);
                    word = input[i].ToString();
                }
                else if (input[i] == ' ' || input[i] == '-' || input[i] == '>')
                {
                    word += input[i];
                    addWord(wordList, word);
                    word = string.Empty;
                }
                else
                {
                    word += input[i];
                }
                preType = false;
            }
        }

        addWord(wordList, word);

        return wordList;
    }

    /// <summary>
    /// Classify and add word to list.
    /// Identifies word type: wide char, newline tag, opening/closing tags, or ASCII text.
    /// </summary>
    private void addWord(List<Word> target, string w)
    {
        if (string.IsNullOrEmpty(w))
        {
            return;
        }

        if (isWideChar(w[0].ToString()))
        {
            target.Add(new Word(w, Word.WordType.wideChar));
        }
        else if (w == "<p>" || w == "<P>")
        {
            target.Add(new Word(w, Word.WordType.newline));
        }
        else if (w.Length > 2 && w.Substring(0, 2) == "</" && w[w.Length - 1] == '>')
        {
            // Closing tag.
            if (isTag(w))
            {
                target.Add(new Word(w, Word.WordType.tagEnd));
            }
            else
            {
                target.Add(new Word(w, Word.WordType.asciiChar));
            }
        }
        else if (w[0] == '<' && w[w.Length - 1] == '>')
        {
            // Opening tag.
            if (isTag(w))
            {
                target.Add(new Word(w, Word.WordType.tagStart));
            }
            else
            {
                target.Add(new Word(w, Word.WordType.asciiChar));
            }
        }
        else
        {
            target.Add(new Word(w, Word.WordType.asciiChar));
        }
    }

    /// <summary>
    /// Check if string contains known allowed tags.
    /// </summary>
    private bool isTag(string s)
    {
        for (int i = 0; i < allowedTags.Length; i++)
        {
            // Substring match: any tag text containing "size" or "color" is taken as an allowed
            // tag.
            if (s.Contains(allowedTags[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Measure text width by creating temporary ruler TextMesh.
    /// </summary>
    private float measure(Word input)
    {
        if(string.IsNullOrEmpty(input.content))
        {
            return 0f;
        }

        if(input.type != Word.WordType.asciiChar && input.type != Word.WordType.wideChar)
        {
            return 0f;
        }

        // The ruler is static and shared by all instances, found by name or created off-screen at
        // y=-100.
        if(textRuler == null)
        {
            // Create measurement ruler if not exists.
            if(GameObject.Find("TextRuler") != null)
            {     
                textRuler = GameObject.Find("TextRuler").GetComponent<TextMesh>();
            }
            else
            {       
                textRuler = (Instantiate(Resources.Load<Transform>("UI/TextRuler"), Vector3.down * 100f, Quaternion.identity) as Transform).GetComponent<TextMesh>();
                textRuler.name = "TextRuler";
            }
        }

        // Set appropriate font size and measure.
        if(input.type == Word.WordType.wideChar)
        {
            textRuler.fontSize = UTF8FontSize;
        }
        else
        {	
            textRuler.fontSize = nonUTF8FontSize;
        }

        textRuler.text = input.content;
        // Width comes from the ruler's rendered bounds, so it reflects its font and scale, not
        // this mesh's.
        return textRuler.GetComponent<Renderer>().bounds.size.x;
    }
}
