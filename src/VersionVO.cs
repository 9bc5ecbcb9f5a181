/*
 * A version record with its number parts and package details, plus two derived forms: a dotted
 * string and an integer for comparison.
 */
using System;
/// <summary>
/// 版本信息
/// </summary>
public class VersionVO
{
    public string id;
    public int major;
    public int minor;
    public int revision;
    public string packagePath;
    public string packageType;
    public string hashCode;
    public string createTime;
    public int packageLength;

    public override string ToString()
    {
        return "id=" + id +
                ",major=" + major +
                ",minor=" + minor +
                ",revision=" + revision +
                ",packageType=" + packageType +
                ",packagePath=" + packagePath +
                ",packageLength=" + packageLength +
                ",hashCode=" + hashCode +
                ",createTime=" + createTime;
    }
    /// <summary>
    /// 获取版本信息，0.0.1
    /// </summary>
    /// <returns></returns>
    public String getVersion()
    {
        // Example: major 1, minor 0, revision 1 gives "1.0.1".
        return major + "." + minor + "." + revision;
    }

    /// <summary>
    /// 获取int型的版本信息，10101
    /// </summary>
    /// <returns></returns>
    public int getVersionInt()
    {
        // Each part takes two decimal digits, e.g. 1.2.3 gives 10203; a minor or revision of 100
        // or more spills into the next part.
        return this.major * 10000 + this.minor * 100 + this.revision;
    }

}
