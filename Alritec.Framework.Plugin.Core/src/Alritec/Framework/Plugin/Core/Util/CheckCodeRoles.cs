/*
 * Answers whether a code string exactly and case-sensitively matches constants from CodeRoles:
 * IsSNY tests one permit code, IsXT tests six rate codes.
 */
using System;

using Alritec.Framework.Plugin.Core.BLL;

namespace Alritec.Framework.Plugin.Core.Util
{
    public  class CheckCodeRoles
    {
        public CheckCodeRoles()
        {
           
        }

     public static bool IsSNY(string comformCode)
        {
            bool flag;
            // Equals is called on the argument, so a null code throws here instead of returning
            // false.
            if (comformCode.Equals( CodeRoles.CORP_PERMIT_SNYQYDM))
            {
                flag=true;
            }
            else
            {
                flag= false;
            }
            return flag;
        }

     public static bool IsXT(string comformCode)
        {
            bool flag;
            // Here Equals is called on each constant, so a null argument is compared rather than
            // dereferenced.
            if (((CodeRoles.CORP_RATE_XTKCPSCQY.Equals(comformCode) || CodeRoles.CORP_RATE_XTKCPSCQYYCX.Equals(comformCode)) || (CodeRoles.CORP_RATE_XTSMQY.Equals(comformCode) || CodeRoles.CORP_RATE_XTSMQYYCX.Equals(comformCode))) || (CodeRoles.CORP_RATE_XTYLFLQY.Equals(comformCode) || CodeRoles.CORP_RATE_XTYLFLQYYCX.Equals(comformCode)))
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;
        }
    }
}
