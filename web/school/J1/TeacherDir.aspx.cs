/*
 * Runs a login check on every request and, on first load only, stores the school key value in a
 * public field.
 */
using System;

using RecordDataService;

public partial class _school_J1_TeacherDir : System.Web.UI.Page
{
    /// <summary>
    /// Null on postbacks, since only the first load assigns it.
    /// </summary>
    public string schoolid;

    protected void Page_Load(object sender, EventArgs e)
    {
        
        RecordDataService.SystemLogin.TeacherNotLoginBack(Request);
        if (!IsPostBack)
        {
            schoolid = RecordDataService.SystemLogin.getKeyValue(SystemLogin.School);
        }
    }
}
