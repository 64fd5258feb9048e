/*
 * Parses a brace-based text format into BscFullData records, stored in mFullDataList under each
 * block's name, for example Attack = { hit = {{frame=5, IP1=10}}, sound = {{frame=2}} }. Parse
 * walks the top-level blocks. _ParseOneFullData reads a block's name and brace range and hands
 * each typed entry to _ParseOneData. That method splits the entry into {...} items, which
 * _ParseFrameData turns into BscFrameData rows. The steps pass work through mTempFullData,
 * mTempData and mTempFrameDataStringList, which are overwritten for each block or entry.
 * mFullDataList is never cleared here, so files parsed by one instance share it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// BSC文件指定帧数的信息
/// </summary>
public class BscFrameData
{
    // 帧数
    public float Frame;
    // 整型
	public int IP1;
	public int IP2;
	public int IP3;
	public int IP4;
	public int IP5;
	public int IP6;
    // 浮点型
	public float FP1;
	public float FP2;
	public float FP3;
	public float FP4;
	public float FP5;
	public float FP6;
    // 字符串型
	public string SP1;
	public string SP2;
	public string SP3;
	public string SP4;
	public string SP5;

    /// <summary>
    /// 序列化成到文本
    /// </summary>
    /// <returns>Serialized value.</returns>
    public string Serialize()
    {
        // Writes the 18 fields in declaration order, one per line, each followed by '\n'.
        // Deserialize reads them back by position, so both orders must match and string fields
        // must not contain '\n'.
        StringBuilder serializedItem = new StringBuilder();
        serializedItem.Append(Frame);
        serializedItem.Append('\n');
        serializedItem.Append(IP1);
        serializedItem.Append('\n');
        serializedItem.Append(IP2);
        serializedItem.Append('\n');
        serializedItem.Append(IP3);
        serializedItem.Append('\n');
        serializedItem.Append(IP4);
        serializedItem.Append('\n');
        serializedItem.Append(IP5);
        serializedItem.Append('\n');
        serializedItem.Append(IP6);
        serializedItem.Append('\n');
        serializedItem.Append(FP1);
        serializedItem.Append('\n');
        serializedItem.Append(FP2);
        serializedItem.Append('\n');
        serializedItem.Append(FP3);
        serializedItem.Append('\n');
        serializedItem.Append(FP4);
        serializedItem.Append('\n');
        serializedItem.Append(FP5);
        serializedItem.Append('\n');
        serializedItem.Append(FP6);
        serializedItem.Append('\n');
        serializedItem.Append(SP1);
        serializedItem.Append('\n');
        serializedItem.Append(SP2);
        serializedItem.Append('\n');
        serializedItem.Append(SP3);
        serializedItem.Append('\n');
        serializedItem.Append(SP4);
        serializedItem.Append('\n');
        serializedItem.Append(SP5);
        serializedItem.Append('\n');
        return serializedItem.ToString();
    }

	/// <summary>
	/// The empty element after the final '\n' is not read. Input with fewer than 18 lines throws
	/// IndexOutOfRangeException, and a non-numeric number line throws FormatException; numbers are
	/// written and parsed in the current culture.
	/// </summary>
	public void Deserialize(string str)
    {
        string[] strList = str.Split("\n".ToCharArray());
        int i = 0;
        Frame = float.Parse(strList[i++]);
        IP1 = int.Parse(strList[i++]);
        IP2 = int.Parse(strList[i++]);
        IP3 = int.Parse(strList[i++]);
        IP4 = int.Parse(strList[i++]);
        IP5 = int.Parse(strList[i++]);
        IP6 = int.Parse(strList[i++]);
        FP1 = float.Parse(strList[i++]);
        FP2 = float.Parse(strList[i++]);
        FP3 = float.Parse(strList[i++]);
        FP4 = float.Parse(strList[i++]);
        FP5 = float.Parse(strList[i++]);
        FP6 = float.Parse(strList[i++]);
        SP1 = strList[i++];
        SP2 = strList[i++];
        SP3 = strList[i++];
        SP4 = strList[i++];
        SP5 = strList[i++];
	}
};

/// <summary>
/// Context for error messages: Parse counts the block number from 1, and ParseFromFile sets the
/// resource name.
/// </summary>
public class ErrorLog
{
    /// <summary>
    /// 全知之眼编号
    /// 第几个全知之眼
    /// </summary>
    public int BscFullDataIndex = 0;

    /// <summary>
    /// Bsc文件名
    /// </summary>
    public string CurrentBscFileName = string.Empty;
}

/// <summary>
/// One typed entry of a block, such as hit, with its frame items in file order.
/// </summary>
public class BscData
{	
	public BscDataType mDataType;
	
	public List<BscFrameData> mFrameDataList = new List<BscFrameData>();


}

public class BscFullData
{
    /// <summary>
    /// Dark eye's name
    /// </summary>
    public string mActionName;

    /// <summary>
    /// Contain all atribute
    /// </summary>
    public List<BscData> mDataList = new List<BscData>();

	public string STakeName
	{
		get
		{
			return mActionName;
		}
	}
	
	/// <summary>
	/// Reads SP1 of the first item of the first entry, so it throws ArgumentOutOfRangeException for
	/// a block with no entries, such as one parsed from A = { }.
	/// </summary>
	public string TakeName
	{
		get
		{
			return mDataList[0].mFrameDataList[0].SP1;
		}
	}
}

public class BscDataParser
{
	BscFullData mTempFullData;
    BscData mTempData;

    public List<BscData> m_DataList = new List<BscData>(); 
    /// <summary>
    /// Keyed by the trimmed text before a block's first '='. On a duplicate name the first block is
    /// kept and the later one is only logged.
    /// </summary>
    public Dictionary<string, BscFullData> mFullDataList = new Dictionary<string, BscFullData>(); // 这个是名字与关键字对应的

    /// <summary>
    /// Filled by _ParseFrameDataStringToList and read straight after by _ParseOneData; cleared on
    /// each fill.
    /// </summary>
    List<string> mTempFrameDataStringList = new List<string>();

    /// <summary>
    /// 错误日志
    /// </summary>
    ErrorLog FileErrorLog = new ErrorLog();

    /// <summary>
    /// 解析关键字
    /// </summary>
    BscDataType _ParseType(string typeText)
    {
        // Matching is exact and case-sensitive after trimming, with SFX in upper case and the rest
        // in lower case. Any other keyword yields None, which _ParseOneData rejects.
        string type = typeText.Trim();
        BscDataType typeValue = BscDataType.None;
        if (type == "hit")
        {
            typeValue = BscDataType.Hit;
        }
        else if (type == "sound")
        {
            typeValue = BscDataType.Sound;
        }
        else if (type == "SFX")
        {
            typeValue = BscDataType.SFX;
        }
        else if (type == "camera_shake")
        {
            typeValue = BscDataType.CameraShake;
        }
        else if (type == "hold")
        {
            typeValue = BscDataType.Hold;
        }
        else if (type == "buff")
        {
            typeValue = BscDataType.Buff;
        }
        else if (type == "muso")
        {
            typeValue = BscDataType.Muso;
        }
		else if( type == "take")
		{
			typeValue = BscDataType.Take;
		}
		else if( type == "cure" )
		{
			typeValue = BscDataType.Cure;
		}
		else if( type == "flyitem" )
		{
			typeValue = BscDataType.FlyItem;
		}
        return typeValue;
    }

    /// <summary>
    /// 找到一个变量中，变量数据开始#结束的位置(包涵{})
    /// </summary>
    bool _ParseFrameDataStartAndEndIndex(string text, int stIndex, ref int dataStIndex, ref int dataEdIndex)
    {
        // Finds the first '{' at or after stIndex and its matching '}'. The scan starts on that
        // '{', so depth is 1 at once, and the '}' that brings it back to 0 ends the range; in
        // "{{a},{b}}" the end is the last character.
        dataStIndex = text.IndexOf('{', stIndex);
        if (dataStIndex < 0)
        {
            Debug.Log("ERROR:Parser can't get frame data start");
            return false;
        }

        bool findEnd = false;
        int nestCount = 0; // 嵌套数量        
        dataEdIndex = dataStIndex;
        while (dataEdIndex < text.Length)
        {
            if (text[dataEdIndex] == '{')
            {
                nestCount++;
            }
            else if (text[dataEdIndex] == '}')
            {
                nestCount--;
                if (nestCount <= 0)
                {
                   findEnd = true;
                   break; 
                }                
            }
            dataEdIndex++;
        }

        if (!findEnd)
        {
            Debug.Log("ERROR:Parser can't get frame data end");                        
        }

        return findEnd;
    }

    /// <summary>
    /// 找到一个变量中所有结构变量
    /// 存放到mTempFrameDataStringList
    /// </summary>
    bool _ParseFrameDataStringToList(string text, int stIndex, int edIndex)
    {
        // An empty range fails, so an entry written as hit = {} or hit = { } fails _ParseOneData
        // and with it the whole block.
        if (edIndex <= stIndex)
        {
            return false;
        }
        mTempFrameDataStringList.Clear();
        bool isBeginFrameData = false; // 标识等于等于0的括号为前导{
        bool needClear = false; // 标识是否{}成对出现
        int nestCount = 0; // 嵌套数量
        int frameDataStIndex = stIndex;
        // Collects each depth-0 {...} group, from just after the last depth-0 comma to its closing
        // brace, trimmed: " {frame=1}, {frame=2} " gives "{frame=1}" and "{frame=2}". needClear,
        // reset by any comma, blocks a group unless a comma came since the last one added.
        for (int index = stIndex; index <= edIndex; index++)
        {
            if (text[index] == '{')
            {
                isBeginFrameData = true;
                nestCount++;
            }
            else if (text[index] == '}')
            {
                nestCount--;
                if (nestCount == 0 && isBeginFrameData && !needClear)
                {
                    string frameDataString = text.Substring(frameDataStIndex, index - frameDataStIndex + 1).Trim();                        
                    mTempFrameDataStringList.Add(frameDataString);
                    needClear = true;
                }
            }
            else if (text[index] == ',')
            {
                needClear = false;
                if (nestCount == 0)
                {
                    frameDataStIndex = index + 1;
                }                
            }
        }

        return true;
    }

    /// <summary>
    /// 解析FrameData
    /// </summary>
    void _ParseFrameData(string text)
    {
        // 去掉{}
        string frame = text.Substring(1, text.Length - 2);
        // 分割
        string[] frameValue = frame.Split(new char[] { ',' });
        // 新生成一个FrameData
        BscFrameData data = new BscFrameData();
        // A pair that fails to parse drops this whole item, while the entry's other items are
        // still read.
        bool isBad = false;
        // Pieces come from splitting on every comma, so no value, quoted strings included, can
        // hold a comma.
        foreach (var v in frameValue)
        {
            // A piece without exactly one '=' throws FormatException, which ends the whole Parse;
            // a trailing comma as in {frame=1,} leaves an empty piece and does this.
            string[] strList = v.Split(new char[] { '=' });
            if (strList.Length != 2)
            {                
                Debug.Log("Split error");
                isBad = true;
                throw new FormatException("Split error");
            }

            if (!_ParseFrameData(strList[0].Trim(), strList[1].Trim(), data))
            {
                Debug.Log("Parse frame data error");
                isBad = true;
                break;
            }
        }

        // 如果是坏数据，那么需要丢弃
        if (!isBad)
        {
            // 加入链
            mTempData.mFrameDataList.Add(data);
        }
    }

    /// <summary>
    /// 分析整数Value
    /// </summary>
	bool _ParseFrameDataIntValue( string strVar, string strValue, BscFrameData data )
	{
		// The digits after the two-letter prefix pick the field, so IP3 sets IP3. A non-numeric
		// suffix or value throws FormatException, and an index outside 1 to 6 fails the pair.
		int index = int.Parse( strVar.Substring( 2 ) );
		int value = int.Parse( strValue );
		if( index <= 0 || index > 6 )
		{
			return false; 
		}
		switch( index )
        {
	        case 1:
	            data.IP1 = value;
	            break;
	        case 2:
	            data.IP2 = value;
	            break;
	        case 3:
	            data.IP3 = value;
	            break;
	        case 4:
	            data.IP4 = value;
	            break;
	        case 5:
	            data.IP5 = value;
	            break;
	        case 6:
	            data.IP6 = value;
	            break;		
		}
		return true;
	}
	
    /// <summary>
    /// 分析浮点数Value
    /// </summary>
	bool _ParseFrameDataFloatValue( string strVar, string strValue, BscFrameData data )
	{
		int index = int.Parse( strVar.Substring( 2 ) );
		// Parsed with the invariant culture, so '.' is the decimal separator whatever the device
		// locale.
		float value = float.Parse( strValue, System.Globalization.CultureInfo.InvariantCulture );
        if( index <= 0 || index > 6 )
		{
			return false; 
		}
		switch( index )
        {
	        case 1:
	            data.FP1 = value;
	            break;
	        case 2:
	            data.FP2 = value;
	            break;
	        case 3:
	            data.FP3 = value;
	            break;
	        case 4:
	            data.FP4 = value;
	            break;
	        case 5:
	            data.FP5 = value;
	            break;
	        case 6:
	            data.FP6 = value;
	            break;
		}
		return true;
	}
	
    /// <summary>
    /// 分析字符串Value
    /// </summary>
	bool _ParseFrameDataStringValue( string strVar, string strValue, BscFrameData data )
	{
		//属性的个数是从1开始的
		int index = int.Parse( strVar.Substring( 2 ) );
		//直接拿出引号内的文字
		string valuestr = strValue.Substring( 1, strValue.Length - 2 );
		
		// Only SP1 to SP5 exist. The value's first and last characters are stripped as quotes, so
		// "abc" gives abc; a value shorter than two characters makes Substring throw.
		if( index <= 0 || index > 5 )
		{
            Debug.Log("ERROR:" + index);
			return false;
		}
		
		switch( index )
		{
		case 1:
			data.SP1 = valuestr;
			break;
		case 2:
			data.SP2 = valuestr;
			break;
		case 3:
			data.SP3 = valuestr;
			break;
		case 4:
			data.SP4 = valuestr;
			break;
		case 5:
			data.SP5 = valuestr;
			break;
		}
		
		return true;	
	}
	
    /// <summary>
    /// 解析FrameData
    /// </summary>
	bool _ParseFrameData( string strVar, string strValue, BscFrameData data )
	{
		// Keys other than frame or an IP, FP or SP prefix leave result true and are ignored, and a
		// key shorter than two characters makes Substring throw. A frame value that fails to parse
		// is logged and leaves Frame unchanged, while the pair still counts as parsed.
		bool result = true;
		if(strVar == "frame")
		{
			try
			{
				float frame = float.Parse( strValue, System.Globalization.CultureInfo.InvariantCulture );
				data.Frame = frame;
				result = true;
			}
			catch
			{
				Debug.Log("TEST");
			}
		}
		else if( strVar.Substring( 0, 2 ) == "IP" )
		{
			result = _ParseFrameDataIntValue( strVar, strValue, data );
            if (!result)
            {
                Debug.Log("Parse int error");
            }
		}	
		else if( strVar.Substring( 0, 2 ) == "FP" )
		{
			result = _ParseFrameDataFloatValue( strVar, strValue, data );
            if (!result)
            {
                Debug.Log("Parse float error");
            }
		}
		else if( strVar.Substring( 0, 2 ) == "SP" )
		{
			result = _ParseFrameDataStringValue( strVar, strValue, data );
            if (!result)
            {
                Debug.Log("Parse str error");
            }
		}		
		return result;
	}
	
    /// <summary>
    /// 解析一个数据变量
    /// </summary>
	bool _ParseOneData( string text, int stIndex, ref int edIndex )
	{
        // 找到有效数字的起始位置
		int assigneIndex = text.IndexOf( '=', stIndex );
		// Everything from stIndex up to the next '=' is taken as the entry's keyword.
		if( assigneIndex < 0 )
		{
			Debug.Log( "ERROR:Parser can't get a equal In " + stIndex + "at _ParseOneData" );
			return false;
		}
        
        string typeString = text.Substring(stIndex, assigneIndex - stIndex);
		BscDataType type = _ParseType(typeString);
		if (type == BscDataType.None)
		{
			Debug.LogError("ERROR:Parser can't get data type In " + stIndex + "at _ParseOneData");
			return false;  
		}		
		mTempData.mDataType = type;
        int dataStIndex = 0;
        int dataEdIndex = 0;
        // 找到这个变量的数值起始#终止位置
        if (!_ParseFrameDataStartAndEndIndex(text, assigneIndex + 1, ref dataStIndex, ref dataEdIndex))
        {
            return false;
        }

        // Set before the items are read, so the caller can resume after this entry's closing
        // brace. The items are then added to mTempData, which the caller must first set to a fresh
        // BscData.
        edIndex = dataEdIndex;
        // 将语句转化为字符串列表结构
        if( !_ParseFrameDataStringToList( text, dataStIndex + 1, dataEdIndex - 1 ) )
        {
            return false;
        }
        // 一个一个字符赚换位FrameData
        foreach (string frameDataString in mTempFrameDataStringList)
        {
            _ParseFrameData(frameDataString);
        }
		return true;
	}

    /// <summary>
    /// 找到整个全知之眼的起始#终止位置
    /// </summary>
	bool _FindScopeEnd(string text, int stIndex, ref int tagStIndex, ref int tafEdIndex)
	{
		// Does the brace matching in one pass: tagStIndex gets the first '{' after stIndex and
		// tafEdIndex its matching '}'. Without a balanced closing brace it returns false and
		// leaves tafEdIndex unset.
		bool firstBrace = false;
		bool result = false;
		int index = stIndex;
		int cnt = 0;
		while( index < text.Length )
		{
			if( text[index] == '{' )
			{
				if( cnt == 0 && !firstBrace ) 
				{
					tagStIndex = index;            
				}
				firstBrace = true;
				cnt++;
			}
			else if( text[index] == '}' )
			{
				cnt--;
				if( cnt == 0 && firstBrace )
				{
					tafEdIndex = index;
					result = true;
					break;
				}
			}
			index++;
		}
        return result;
	}

    /// <summary>
    /// 解析全知之眼，注意全知之眼允许搂空格
    /// BlackEye : 
    /// {
    ///     hit = {fp = {21, 23}, ip = {99,}}
    /// }
    /// 多个变量
    /// hit = {frame = {54321}}, hit= {frame = {54321}}, hit = {frame = {54321}    }, '\n'
    /// </summary>
	bool _ParseOneFullData( string text, int stIndex, ref int edIndex )
	{
        // 目标格式如下
        // name = 
        // {

        // }

        // 找到名称获取有效数据的位置
		int assigneIndex = text.IndexOf( '=', stIndex );
        if (assigneIndex < 0)
        {
            Debug.LogError("ERROR:Parser can't get a equal In " + stIndex + "at _ParseOneFullData.");
            return false;
        }
        // isTheSame turns false only when an entry fails. By then edIndex already holds the
        // block's closing brace, so Parse can log the failed block's text.
        bool isTheSame = true;        
        mTempFullData = new BscFullData();
        // Takes the text before '=', then trims it.
        mTempFullData.mActionName = text.Substring(stIndex, assigneIndex - stIndex).Trim();
        int tagStIndex = 0;
        int tagEdIndex = 0;
        // 找到整个有效数据的起始#终止位置
        if (!_FindScopeEnd(text, assigneIndex + 1, ref tagStIndex, ref tagEdIndex))
        {
            Debug.LogError("ERROR:Parser can't get scopeEnd In " + stIndex + "at _ParseFullData.");
            return false;
        }
        // 记录解析到位置一会要用
        edIndex = tagEdIndex;

        // 开始解析数据变量
        mTempData = new BscData();
        int frameDataStIndex = tagStIndex + 1;
        int frameDataEdIndex = 0;        
        do
        {
            // 准备识别这个数据变量;
            bool hasMore = false;
            // 尝试检查是不是已经解析完成了，也有可能是错误变量
            for (int index = frameDataStIndex; index < tagEdIndex; ++index)
            {
                // Skips blanks, commas and '}' between entries. Finding nothing else before the
                // block's closing brace means all entries are read, so A = { } succeeds with an
                // empty mDataList.
                if (text[index] != '\n' && text[index] != '}' &&
                    text[index] != '\r' && text[index] != ' ' &&
                    text[index] != '\t' && text[index] != ',')
                {
                    hasMore = true;
                    frameDataStIndex = index;
                    break;
                }
            }
            if (!hasMore)
            {
                // 这个全知之眼已经解析结束，破眼吧
                break;
            }
            // 开始解析数据变量
            mTempData = new BscData();
            // Each entry gets its own BscData, which _ParseOneData fills through the mTempData
            // field before it is added.
            if (!_ParseOneData(text, frameDataStIndex, ref frameDataEdIndex))
            {
                isTheSame = false;
                break;
            }
            mTempFullData.mDataList.Add(mTempData);
            frameDataStIndex = frameDataEdIndex + 1;
        } while (frameDataStIndex < tagEdIndex);

        return isTheSame;
	}
	
    /// <summary>
    /// 尝试检查是否有需要解析的数据
    /// </summary>
    bool _HaveDataToParse(string text, int stIndex)
    {
        // True when any character other than space, tab, CR, LF or NUL remains from stIndex to the
        // end, so blanks after the last block end Parse's loop without error.
        int i = stIndex;
        bool result = false;
        for (; i < text.Length; i++)
        {
            if (text[i] != '\n' && text[i] != ' ' && text[i] != 0 && 
                text[i] != '\r' && text[i] != '\t')
            {
                result = true;
            }
        }
        return result;
    }
   
    /// <summary>
    /// 解析
    /// </summary>
	public bool Parse( string text )
	{
        bool isSuccess = true;
		int index = 0;
		int resultIndex = 0;
        FileErrorLog.BscFullDataIndex = 1;
        m_DataList.Clear();
        try
        {
            while (index < text.Length)
            {
                if (!_HaveDataToParse(text, index))
                {
                    //没有需要解析的数据
                    break;
                }

                mTempFullData = new BscFullData();
                bool allParse = _ParseOneFullData(text, index, ref resultIndex);
                if (!allParse)
                {
                    isSuccess = false;
                    // Logs from index to resultIndex inclusive, so 10 to 40 gives 31 characters.
                    // If the block failed before setting resultIndex, it still holds the previous
                    // block's end, say 40 with index 41, and the length comes out 0 instead of
                    // negative, so Substring does not throw.
                    int failedLength = Math.Max(0, Math.Min(resultIndex, text.Length - 1) - index + 1);
                    Debug.LogError(String.Format(
                        "Parse BSC Failed! Text={0} at bsc number " + FileErrorLog.BscFullDataIndex + " in file " + FileErrorLog.CurrentBscFileName,
                        text.Substring(index, failedLength)));
                    break;
                }
                index = resultIndex + 1;
                try
                {
                    mFullDataList.Add(mTempFullData.mActionName, mTempFullData);             
                }
                catch (System.ArgumentException)
                {
                    Debug.LogError("Duplicated key: " + mTempFullData.mActionName + " at bsc num " + FileErrorLog.BscFullDataIndex + " in file " + FileErrorLog.CurrentBscFileName);
                }
                FileErrorLog.BscFullDataIndex++;
            } 
        }
        catch (FormatException ex)
        {
            Debug.LogError("(" + index + ") " + ex.Message);
            // Logged with the current block's start index and passed on; ParseFromFile catches it
            // and returns false.
            throw ex;
        }		
        return isSuccess;
	}

    public bool ParseFromFile(string filename)
    {
        // 记录当前的BSC文件名称
        FileErrorLog.CurrentBscFileName = filename;
        // filename is a Resources path without extension. It is recorded before loading so that
        // Parse's error messages can show it.
        TextAsset file = (TextAsset)Resources.Load(filename);
        if (file == null)
        {
            Debug.Log("File was not exist! ... " + filename);
            return false;
        }
        try
        {
            bool result = Parse(file.text);
            return result;
        }
        catch (FormatException)
        {
            Debug.LogError("The file is: " + filename);
            return false;
        }
    }    
}
