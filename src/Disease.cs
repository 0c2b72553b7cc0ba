/*
 * Holds one disease record (id, name, description and free flag) and turns description HTML from
 * the server into text with Unity rich-text tags. The JSON constructor runs Parse on the
 * description. Parse walks the HTML one character at a time: it copies each character to the
 * output and tracks the current tag with spaces and some quotes dropped, then rewrites each
 * recognised tag in place or swaps it for a #$...$# placeholder. ReplaceTags then strips or
 * converts the remaining HTML tags and the placeholders, and ReplaceSpecialCharactersCode decodes
 * named entities last. Save and Delete hand storage to PlayerPrefsManager.
 */
using SimpleJSON;
using UnityEngine;

/**
 * @class Disease
 * @brief Esta classe armazena os dados referente a uma doença do SOS Tratamentos. São dados fixos.
 */
public class Disease
{
    /* Atributos. */
    private int    id;
    private string name,
                   description;
    private bool   isFree;



    /* Construtores. */

    // Inicializa os atributos da classe a partir de um JSON.
    public Disease(JSONNode data)
    {
        // The id is the only value Delete passes on, so it must identify the record.
        id = data["id"].AsInt;
        if (data["name"].Value != null)
        {
            // The name is trimmed here and in the other constructor, so both paths store it the
            // same way.
            name = data["name"].Value.Trim();
        }
        
        if (data["description"].Value != null)
        {
            // Only this constructor converts the description from HTML; the other one stores its
            // description argument unchanged.
            description = Parse(data["description"].Value);
        }

        // Caso tenha vindo o campo sobre se é gratis ou não.
        if (data["isFree"] != null)
        {
            // A record from JSON without isFree is treated as paid, whereas the parameter
            // constructor defaults isFree to true.
            isFree = data["isFree"].AsBool;
        }
        else
        {
            isFree = false;
        }
    }

    // Inicializa os atributos da classe a partir de valores passados por parametros.
    public Disease(int id, string name, string description, bool isFree = true)
    {
        this.id = id;

        if (name != null)
        {
            this.name = name.Trim();
        }

        // Stored as given, with no Parse call and no trimming.
        this.description = description;
        this.isFree      = isFree;
    }



    /* Métodos de acesso para retornar os atributos. */
    public int GetId()
    {
        return id;
    }

    public string GetName()
    {
        return name;
    }

    public string GetDescription()
    {
        return description;
    }

    public bool IsFree()
    {
        return isFree;
    }



    // Salva os dados da doença em memoria do Android (PlayerPref).
    public void Save()
    {
        // Writes the already converted name and description, not the original HTML.
        PlayerPrefsManager.SaveDisease(id, name, description, isFree);
    }

    // Apaga os dados da doença em memoria do Android (PlayerPref).
    public void Delete()
    {
        PlayerPrefsManager.RemoveDisease(id);
    }



    /* Métodos privados para trabalhar com o tratamento de HTML para o unity. */

    private string Parse(string htmlContent)
    {
        // Null or empty input is returned as is, so a null description stays null.
        if (htmlContent == null || htmlContent.Length == 0)
        {
            return htmlContent;
        }

        // newText receives every input character and is cut back when a tag is recognised.
        // currentText holds the current tag without spaces, so the checks below compare against
        // forms like <spanstyle="color: while the removal lengths count the single space the
        // source has.
        string newText         = string.Empty;
        string currentText     = string.Empty;
        bool   hasOL           = false; // Ordered lists
        bool   hasUL           = false; // Unordered lists
        // Marks where a <ul tag's attributes begin in newText, so they can be cut out once its
        // closing > arrives.
        int    lastStylePos    = -1;
        bool   hasStyle        = false;

        bool   hasEmptyCircle  = false; // Controle para casos em que as ULs usam empty circle

        bool   hasSpanColor    = false; // Controle para controlar SPAN com texto colorido
        bool   hasColorCode    = false; // Controle para ter conexao entre codigo de hexa num SPAN
        bool   hasPMarginStyle = false; // Controle para casos padding-left de tabulacao

        // Next number for an ordered-list item; it goes back to 1 at each </ol>.
        int    numOrder        = 1;
        bool   hasFontColor    = false;

        for (int i = 0; i < htmlContent.Length; i++)
        {
            newText += htmlContent[i];

            // A space is kept in the output but never enters currentText, which is why multi-word
            // tags are matched with their spaces removed.
            if (htmlContent[i] == ' ')
            {
                continue;
            }
            // Each '<' starts a new tag, so text between tags does not build up in currentText.
            if (htmlContent[i] == '<')
            {
                currentText = string.Empty;
            }

            // Inside a coloured span, the quote after the colour value restarts currentText, so
            // the next > leaves exactly a quote and > for the check below.
            if (hasSpanColor && htmlContent[i] == '"')
            {
                hasColorCode = true;
                currentText = string.Empty;
            }
            // While a <ul tag's attributes are read, quotes are left out of currentText, so
            // style="list-style-type:circle;" is compared as style=list-style-type:circle;.
            if (hasStyle && htmlContent[i] == '"')
            {
                continue;
            }

            currentText += htmlContent[i];
            if (currentText == "<ol>")
            {
                hasOL = true;

                currentText = string.Empty;
                continue;
            }
            else if (currentText == "<li>" && hasOL)
            {
                // Replaces the 4 characters of <li> with a tab and a bold number; the third item
                // becomes a tab followed by <b>3</b>. after ReplaceTags.
                newText = newText.Remove(newText.Length - 1 - 3, 4);
                newText += "#$tab-begin$##$bold-begin$#" + numOrder.ToString() + "#$bold-end$#. ";

                numOrder++;

                currentText = string.Empty;
                continue;
            }
            else if (currentText == "</ol>" && hasOL)
            {
                numOrder = 1;

                hasOL = false;
                currentText = string.Empty;

                continue;
            }
            else if (currentText == "<spanstyle=\"color:")
            {
                hasSpanColor = true;

                currentText = string.Empty;

                // Cuts the 19 characters of <span style="color: (18 matched plus the dropped
                // space) and opens a colour tag. The colour value that follows stays in newText as
                // the tag's argument, so <span style="color:#ff0000">x</span> ends as
                // <color=#ff0000>x</color>.
                newText = newText.Remove(newText.Length - 1 - 18, 19);
                newText += "#$color-begin$#";

                continue;
            }
            else if (hasSpanColor && hasColorCode && currentText == "\">")
            {
                hasColorCode = false;
                currentText = string.Empty;

                // Swaps the closing quote and > for the placeholder that later becomes >.
                newText = newText.Remove(newText.Length - 1 - 1, 2);
                newText += "#$color-begin-end-tag$#";

                continue;
            }
            else if (currentText == "</span>" && hasSpanColor)
            {
                hasSpanColor = false;

                currentText = string.Empty;

                // Only a span opened with a colour closes a colour tag here; other </span> tags
                // are dropped later in ReplaceTags.
                newText = newText.Remove(newText.Length - 1 - 6, 7);
                newText += "#$color-end$#";

                continue;
            }
            else if(!hasUL && currentText == "<ul")
            {
                // There is no continue here: the <ul text stays in newText, and lastStylePos
                // points just after it so the attributes can be removed when > is reached.
                currentText = string.Empty;

                lastStylePos = newText.Length;
                hasUL = true;
                hasStyle = true;
            }
            else if (hasUL && currentText == "<li>" && hasEmptyCircle)
            {
                // In a circle-style list each <li> becomes an empty-circle placeholder; in other
                // unordered lists <li> is left for ReplaceTags to turn into a bullet.
                newText = newText.Remove(newText.Length - 1 - 3, 4);
                newText += "#$empty-circle-list-begin-tag$#";

                currentText = string.Empty;
                continue;
            }
            else if (hasUL && currentText.EndsWith("</ul>"))
            {
                // Leaves </ul> in newText for ReplaceTags to remove and ends circle mode, so a
                // later list uses bullets again.
                currentText = string.Empty;

                hasUL = false;
                hasEmptyCircle = false;

                continue;
            }
            else
            {
                // The first > after <ul ends its attribute part. If only > was read, as in a plain
                // <ul>, nothing is removed.
                if (hasStyle && currentText.EndsWith(">"))
                {
                    hasStyle = false;
                    if (currentText.Length > 1)
                    {
                        if (currentText.EndsWith("style=list-style-type:circle;>") || currentText.EndsWith("style=list-style-type:circle>"))
                        {
                            hasEmptyCircle = true;
                        }

                        // Removes everything from lastStylePos up to but not including the final
                        // >, which leaves <ul>; for example <ul style="list-style-type:circle;">
                        // becomes <ul> with circle mode on.
                        newText = newText.Remove(lastStylePos, newText.Length - lastStylePos - 1);
                        lastStylePos = -1;

                        currentText = string.Empty;
                        continue;
                    }
                }

                if (currentText == "<pstyle=\"margin-left:")
                {
                    hasPMarginStyle = true;
                    currentText = string.Empty;

                    // Cuts the 22 characters of <p style="margin-left: (21 matched plus the one
                    // space), so the margin value is read next.
                    newText = newText.Remove(newText.Length - 1 - 21, 22);
                }
                else
                {
                    if (hasPMarginStyle)
                    {
                        if (currentText.EndsWith("px;\">"))
                        {
                            hasPMarginStyle = false;

                            // currentText now holds the value and its px;"> ending, for example
                            // 80px;">, and the same number of characters is taken off the output.
                            newText = newText.Remove(newText.Length - 1 - (currentText.Length - 1), currentText.Length);

                            // Dropping the last 5 characters (px;">) leaves only the number, for
                            // example 80.
                            currentText = currentText.Remove(currentText.Length - 1 - 4, 5);

                            // Each 40 px of left margin becomes one tab, e.g. margin-left:80px
                            // gives 2 tabs. A fractional value is cut to whole pixels.
                            int tabCount = (int)float.Parse(currentText, System.Globalization.CultureInfo.InvariantCulture) / 40;
                            for (int j = 0; j < tabCount; j++)
                            {
                                newText += "#$tab-begin$#";
                            }

                            currentText = string.Empty;
                            continue;
                        }

                        if (currentText == "</p>")
                        {
                            newText = newText.Remove(newText.Length - 1 - 3, 4);

                            currentText = string.Empty;
                            continue;
                        }
                    }

                    if (currentText == "<fontcolor=\"")
                    {
                        // Cuts the 13 characters of <font color=" and writes <color= in their
                        // place. The closing quote and > become > below, so <font
                        // color="#00f">a</font> turns into <color=#00f>a</color>.
                        newText = newText.Remove(newText.Length - 1 - 12, 13);
                        newText += "<color=";

                        currentText = string.Empty;
                        hasFontColor = true;
                    }
                    else if (hasFontColor)
                    {
                        if (currentText == "</font>")
                        {
                            newText = newText.Remove(newText.Length - 1 - 6, 7);
                            newText += "</color>";

                            hasFontColor = false;
                            currentText = string.Empty;
                        }
                        else if (currentText.EndsWith("\">"))
                        {
                            // Removes the last two characters (the quote and >) and puts > back,
                            // which closes the Unity colour tag.
                            newText = newText.Remove(newText.Length - 1 - 1);
                            newText += ">";

                            currentText = string.Empty;
                        }
                    }
                }
            }
        }

        // Tags must be replaced before entities, otherwise a decoded &lt; or &gt; would be read as
        // a tag.
        return ReplaceSpecialCharactersCode(ReplaceTags(newText));
    }

    private string ReplaceMultipleNewLines(string htmlContent, int minNewLineCountToReplace)
    {
        // Builds the longest run to search for: MAX_NEW_LINE_COUNT (5) CRLF pairs.
        string replacement = string.Empty;
        for (int i = 1; i <= MAX_NEW_LINE_COUNT; i++)
        {
            replacement += "\r\n";
        }

        // Runs are replaced from longest to shortest, so a longer run is taken whole instead of
        // being split. With minNewLineCountToReplace 2, three CRLFs become one placeholder and
        // then two CRLFs. Runs longer than five are handled in pieces.
        for (int i = MAX_NEW_LINE_COUNT; i >= minNewLineCountToReplace; i--)
        {
            htmlContent = htmlContent.Replace(replacement, "#$new-double-line$#");
            replacement = replacement.Remove(replacement.Length - 2, 2);
        }

        return htmlContent;
    }

    private string ReplaceTags(string htmlContent)
    {
        // Only the source's tabs are removed here. The ordered-list and margin tabs added during
        // parsing are still placeholders at this point.
        htmlContent = htmlContent.Replace("\t", string.Empty);

        // The first pass collapses runs of two to five line breaks to exactly two.
        htmlContent = ReplaceMultipleNewLines(htmlContent, 2);
        htmlContent = htmlContent.Replace("#$new-double-line$#", "\r\n\r\n");

        htmlContent = htmlContent.Replace("<ul>", string.Empty);
        htmlContent = htmlContent.Replace("</ul>", string.Empty);

        htmlContent = htmlContent.Replace("<ol>", string.Empty);
        htmlContent = htmlContent.Replace("</ol>", string.Empty);

        // Ordered-list items were already rewritten in Parse, so any <li> left here becomes a
        // bullet.
        htmlContent = htmlContent.Replace("<li>", "• ");
        htmlContent = htmlContent.Replace("</li>", string.Empty);

        htmlContent = htmlContent.Replace("#$empty-circle-list-begin-tag$#", "○ ");

        // Each paragraph start adds a line break. The second collapse then cuts runs of three to
        // five down to two, while single and double breaks stay.
        htmlContent = htmlContent.Replace("<p>", "\r\n");
        htmlContent = htmlContent.Replace("</p>", string.Empty);

        htmlContent = ReplaceMultipleNewLines(htmlContent, 3);
        htmlContent = htmlContent.Replace("#$new-double-line$#", "\r\n\r\n");

        htmlContent = htmlContent.Replace("<span>", string.Empty);
        htmlContent = htmlContent.Replace("</span>", string.Empty);

        htmlContent = htmlContent.Replace("<em>", "<i>");
        htmlContent = htmlContent.Replace("</em>", "</i>");

        htmlContent = htmlContent.Replace("<hr />", string.Empty);

        htmlContent = htmlContent.Replace("<u>", string.Empty);
        htmlContent = htmlContent.Replace("</u>", string.Empty);

        htmlContent = htmlContent.Replace("<strong>", "<b>");
        htmlContent = htmlContent.Replace("</strong>", "</b>");

        htmlContent = htmlContent.Replace("<br />", "\n");

        htmlContent = htmlContent.Replace("#$bold-begin$#", "<b>");
        htmlContent = htmlContent.Replace("#$bold-end$#", "</b>");

        htmlContent = htmlContent.Replace("#$color-begin$#", "<color=");
        htmlContent = htmlContent.Replace("#$color-end$#", "</color>");
        htmlContent = htmlContent.Replace("#$color-begin-end-tag$#", ">");

        htmlContent = htmlContent.Replace("#$tab-begin$#", "\t");

        return htmlContent;
    }

    // O unity não aceita esses caracteres do HTML, então tive de converter por padrão.
    // Source: https://pt.wikipedia.org/wiki/Lista_de_entidades_de_caracteres_HTML
    private static string[] HTML_SPECIAL_CHARACTERS_CODE = { 
                                                "&Aacute;", "&Egrave;", "&ocirc;", "&Ccedil;", 
                                                "&aacute;", "&egrave;", "&Ograve;", "&ccedil;", 
                                                "&Acirc;", "&Euml;", "&ograve;", "&acirc;", "&euml;", "&Oslash;", 
                                                "&Ntilde;", "&Agrave;", "&ETH;", "&oslash;", "&ntilde;", "&agrave;", "&eth;", "&Otilde;", "&Aring;", "&otilde;", "&Yacute;", "&aring;", "&Iacute;", 
                                                "&Ouml;", "&yacute;", "&Atilde;", "&iacute;", "&ouml;", "&atilde;", "&Icirc;", "&Auml;", "&icirc;", "&Uacute;", "&lt;", "&auml;", "&Igrave;", 
                                                "&uacute;", "&gt;", "&AElig;", "&igrave;", "&Ucirc;", "&amp;", "&aelig;", "&Iuml;", "&ucirc;", "&iuml;", "&Ugrave;", "&reg;", "&Eacute;", "&ugrave;", 
                                                "&copy;", "&eacute;", "&Oacute;", "&Uuml;", "&THORN;", "&Ecirc;", "&oacute;", "&uuml;", "&thorn;", "&ecirc;", "&Ocirc;", "&szlig;", "&nbsp;", "&frac14;", "&frac12;", "&frac34;", "&ordf;", "&ordm;", "&rarr;", "&rArr;", "&ndash;", "&mdash;", "&#10148;", "&#10140;", "&#10153;", "&#10144;", "&le;", "&ge;"};

    /// <summary>
    /// Character i of this string replaces entry i of HTML_SPECIAL_CHARACTERS_CODE, so an entry
    /// added to one must be added at the same place in the other.
    /// </summary>
    private static string SPECIAL_CHARACTERS = "ÁÈôÇáèÒçÂËòâëØÑÀÐøñàðÕÅõÝåÍÖýÃíöãÎÄîÚ<äÌú>ÆìÛ&æÏûïÙ®Éù©éÓÜÞÊóüþêÔß ¼½¾ªº➜⇒–—➤➜➩➠≤≥";

    /// <summary>
    /// Longest line-break run that ReplaceMultipleNewLines replaces in one piece.
    /// </summary>
    private static int MAX_NEW_LINE_COUNT = 5;

    private string ReplaceSpecialCharactersCode(string htmlContet)
    {
        for (int i = 0; i < HTML_SPECIAL_CHARACTERS_CODE.Length; i++)
        {
            // Replacement follows array order, so "&amp;" is decoded after earlier codes and can
            // produce a new entity that is left undecoded.
            htmlContet = htmlContet.Replace(HTML_SPECIAL_CHARACTERS_CODE[i], SPECIAL_CHARACTERS[i].ToString());
        }

        return htmlContet;
    }
}
