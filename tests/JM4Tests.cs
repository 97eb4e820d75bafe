/*
 * xUnit checks of the JM4 driver calls. Each test runs a short call sequence and asserts the
 * return codes, counts, ids or status words it expects. The tests expect two units, and two ports
 * on unit 0.
 */
using System.IO;
using System.Text;
using WindowsFormsApp1;
using Xunit;

// The driver's state is shared: each test scans first.
public class JM4Tests
{
    /// <summary>
    /// Created once for the class, so every test that opens a file from the PC uses this same
    /// existing path.
    /// </summary>
    static readonly byte[] Jmo = Name(Path.GetTempFileName());

    /// <summary>
    /// Same UTF-8 form with a trailing NUL byte that Program passes to JM_OPENPCJMO.
    /// </summary>
    static byte[] Name(string path) => Encoding.UTF8.GetBytes(path + "\0");

    [Fact]
    public void ScanFindsUnitsAndFinishEndsSession()
    {
        Assert.Equal(JM4.OK, JM4.JM_SCANJM());
        Assert.Equal(2u, JM4.JM_JMNUM());
        Assert.Equal(2u, JM4.JM_JMID(1));
        Assert.Equal(JM4.OK, JM4.JM_FINISH());
        // After JM_FINISH the unit count is expected to drop back to zero.
        Assert.Equal(0u, JM4.JM_JMNUM());
    }

    [Fact]
    public void ListMatchesUnitsFoundUntilTheyChange()
    {
        JM4.JM_SCANJM();
        Assert.Equal(JM4.OK, JM4.JM_LST());
        Assert.Equal(JM4.OK, JM4.JM_LSTMATCH());
        JM4.JM_FINISH();
        // Once the session is finished, matching the list is expected to report a connection
        // error.
        Assert.Equal(JM4.ERROR_CONNECT, JM4.JM_LSTMATCH());
    }

    [Fact]
    public void ResetReturnsUnitToMonitorMode()
    {
        JM4.JM_SCANJM();
        JM4.JM_OPENPCJMO(0, Jmo);
        JM4.JM_RUN(0, 1);
        Assert.Equal(JM4.MODE_PROGRAM, JM4.JM_MODE(0));
        Assert.Equal(JM4.OK, JM4.JM_RESET(0));
        Assert.Equal(JM4.MODE_MONITOR, JM4.JM_MODE(0));
    }

    [Fact]
    public void OpenAndCloseJmo()
    {
        JM4.JM_SCANJM();
        Assert.Equal(JM4.OK, JM4.JM_OPENPCJMO(1, Jmo));
        Assert.Equal(JM4.OK, JM4.JM_RUN(1, 2));
        Assert.Equal(JM4.OK, JM4.JM_CLOSEJMO(1));
        // Closing the JMO file makes a later start on that unit fail with ERROR_JMO_FILE.
        Assert.Equal(JM4.ERROR_JMO_FILE, JM4.JM_START(1, 2));
    }

    [Fact]
    public void DownloadOpensFromSlotUntilDeleted()
    {
        JM4.JM_SCANJM();
        Assert.Equal(JM4.OK, JM4.JM_SETFILENAME(Jmo));
        Assert.Equal(JM4.OK, JM4.JM_DOWNLOAD(0, 7));
        Assert.Equal(JM4.OK, JM4.JM_OPENJMO(0, 7));
        Assert.Equal(JM4.OK, JM4.JM_DELETE(0, 7));
        Assert.Equal(JM4.ERROR_JMO_FILE, JM4.JM_OPENJMO(0, 7));
    }

    [Fact]
    public void PortsAndChannelsMapToIds()
    {
        JM4.JM_SCANJM();
        Assert.Equal(2u, JM4.JM_PORTNUM(0));
        Assert.Equal(2u, JM4.JM_PORTID(0, 1));
        Assert.Equal(2u, JM4.JM_CHNUM(0, 1));
        // Ids differ from indexes: port index 1 has id 2, and its channel index 1 has id 4.
        Assert.Equal(4u, JM4.JM_CHID(0, 1, 1));
    }

    [Fact]
    public void StartProgramsChannelsToOk()
    {
        JM4.JM_SCANJM();
        JM4.JM_OPENPCJMO(0, Jmo);
        Assert.Equal(JM4.OK, JM4.JM_START(0, 1));
        uint status;
        // Spins without sleeping until the busy bit of channel 2's status clears.
        while (((status = JM4.JM_STATUS(0, 2)) & JM4.bBUSY) != 0)
        {
        }
        Assert.Equal(JM4.PROG_FINISH | JM4.bOK, status);
        Assert.Equal(JM4.PROG_FINISH, JM4.JM_MESSAGE(0));
        // Channel 3 was not started, so its status stays PROG_NULL.
        Assert.Equal(JM4.PROG_NULL, JM4.JM_STATUS(0, 3));
    }

    [Fact]
    public void LastErrorTellsWhyOpenFailed()
    {
        JM4.JM_SCANJM();
        Assert.Equal(JM4.ERROR_FILE_NOT_FOUND, JM4.JM_OPENPCJMO(0, Name("missing.jmo")));
        Assert.Equal(JM4.ERROR_FILE_NOT_FOUND, JM4.JM_LASTERROR(0));
    }

    [Fact]
    public void ErrorPaths()
    {
        JM4.JM_SCANJM();
        Assert.Equal(JM4.ERROR_PARAMETER, JM4.JM_RESET(2));
        // Slot 7 works in the download test while slot 8 is a parameter error; slot 0 is accepted
        // but holds no file.
        Assert.Equal(JM4.ERROR_PARAMETER, JM4.JM_OPENJMO(0, 8));
        Assert.Equal(JM4.ERROR_JMO_FILE, JM4.JM_OPENJMO(0, 0));
        JM4.JM_OPENPCJMO(0, Jmo);
        JM4.JM_START(0, 1);
        JM4.JM_STATUS(0, 1);
        JM4.JM_CLOSEJMO(0);
        // Closing the file after starting leaves channel 1 reporting PROG_CONNECT with bNG.
        Assert.Equal(JM4.PROG_CONNECT | JM4.bNG, JM4.JM_STATUS(0, 1));
    }
}
