/*
 * Sends one request to the game server as a coroutine run through the DatabaseManager and then
 * reacts to the error type it returns. execute sets the status and runs send, which calls transmit
 * and then applies error handling chosen by the command's priority. transmit adds the member id
 * and login hash to the JSON payload, encrypts it into a hex string, posts it to serverURL plus
 * targetAPI and turns the reply or connection error into result. The static encrypt and decrypt
 * methods share a cipher pair that each thread builds lazily on first use.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Security.Cryptography;
using System.IO;
using System.Text;

//==============================================================================
// DB Command Base Class
//==============================================================================
public class DBCommandBase {

    // Constant Variables
    public const int connectOptPriority = 0;
    public const int loginOptPriority = 10;
    public const int tribalOptPriority = 100;
    public const int chattingPriority = 1000;
    /// <summary>
    /// Seconds, compared against Time.deltaTime summed over frames while a request is pending.
    /// </summary>
    protected const float timeOut = 29f;

    // Private Variables
    protected DatabaseManager dbm;
    /// <summary>
    /// Request body that subclasses fill in; transmit also writes a "member" object into it on
    /// every send.
    /// </summary>
    protected JsonData data;

    // Static Variables
    [System.ThreadStatic] private static ICryptoTransform encryptor; // the in-process server stand-in ciphers on its own thread
    /// <summary>
    /// ThreadStatic fields are null on each new thread, so encrypt and decrypt check for null
    /// before use.
    /// </summary>
    [System.ThreadStatic] private static ICryptoTransform decryptor;
    private const string keyString = "YOUR_AES_KEY_16B";

    // Public Properties
    public int priority { get; protected set; }
    public Status executing { get; protected set; }
    public ResponseType result { get; protected set; }

    // Static Properties
    public static string serverURL { get; set; }
    public static string resourceURL { get; set; }
    public static long lastTransmitTime = -1;

    // API Informations
    public string targetAPI { get; protected set; }
    public string apiDebugCode { get; protected set; }

    //========================================
    // Methods for Instantiation
    //========================================
    public DBCommandBase(DatabaseManager dbm) {
        this.dbm = dbm;
        this.executing = Status.waiting;
        this.data = new JsonData();
        // result stays null until transmit finishes, so getErrorMessage and the checks in send
        // need a completed transmit.
        this.result = null;
    }

    //========================================
    // Setup Methods
    //========================================
    // executing function (IEnumerator)
    public virtual IEnumerator execute() {
        this.executing = Status.executing;

        yield return dbm.StartCoroutine(send());

        // Set only after send finishes, including any dialogs, re-login or retransmit it
        // triggered.
        this.executing = Status.completed;
    }

    // IEnumerator function
    protected IEnumerator send() {
        yield return dbm.StartCoroutine(transmit());

        // priority에 따라, 후처리 진행
        if (priority < loginOptPriority) {	// Class 0: 로그인관련 이전에 실행되는 함수들
            if (result.type == (int)ResponseType.ErrorType.systemError
                || result.type == (int)ResponseType.ErrorType.memberIDfailed
                || result.type == (int)ResponseType.ErrorType.loginAgain
                || result.type == (int)ResponseType.ErrorType.differentLoginHash
                || result.type == (int)ResponseType.ErrorType.maintenance) {

                // Fatal Error Handle
                yield return dbm.StartCoroutine(SystemDialog.confirmDialog(getErrorMessage(), string.Empty));
                DatabaseManager.reboot();
            }

        } else if (priority < chattingPriority) {	// Class 1: 로그인 및 게임 초기화

            if (result.type == (int)ResponseType.ErrorType.systemError
                || result.type == (int)ResponseType.ErrorType.memberIDfailed
                || result.type == (int)ResponseType.ErrorType.differentLoginHash) {

                // Fatal Error Handle
                yield return dbm.StartCoroutine(SystemDialog.confirmDialog(getErrorMessage(), string.Empty));
                DatabaseManager.reboot();

            }
            
            // These are separate ifs rather than else-ifs: after a re-login and retransmit, result
            // is replaced, so the versionError and sessionFail checks below test the new response.
            if (result.type == (int)ResponseType.ErrorType.loginAgain) {
                // Login Error Handle
                yield return dbm.StartCoroutine(DBCloginExt.login(dbm));

                // retransmit after login
                yield return dbm.StartCoroutine(transmit());
            
            }
            
            if (result.type == (int)ResponseType.ErrorType.versionError) {
                // Refresh
                yield return dbm.StartCoroutine(SystemDialog.confirmDialog(getErrorMessage(), string.Empty));
                DatabaseManager.softRestart();
            
            }
            
            if (result.type == (int)ResponseType.ErrorType.sessionFail) {
                DatabaseManager.reboot();
            }
        }
    }

    //========================================
    // Transmit 
    // :: make data to json and encrypt them, transmit, receive decrypt, extract to ResponseType
    //========================================
    private IEnumerator transmit() {
        // Rebuilt on every call, so a retransmit after re-login sends the login hash that dbm
        // holds at that moment.
        data["member"] = new JsonData();
        data["member"]["id"] = dbm.id;
        data["member"]["loginHash"] = dbm.loginHash.ToString();

        // Recorded when the send starts, not when the reply arrives.
        lastTransmitTime = DatabaseManager.now;

        // The form is built once and reused for every retry.
        WWWForm wwwForm = new WWWForm();

        string jsonString = JsonMapper.ToJson(data);
        string encryptString = encrypt(jsonString);

        wwwForm.AddField("json", encryptString);

        bool _isTimeOut;
        WWW www;

        // retry send if time out
        for (; ; ) {

            float timer = 0;
            _isTimeOut = false;

            www = new WWW(serverURL + targetAPI, wwwForm);

            while (!www.isDone) {

                timer += Time.deltaTime;

                if (timer > timeOut) {
                    break;
                }

                yield return null;
            }

            // Retry handle
            if (timer > timeOut) {
                _isTimeOut = true;
                www.Dispose();

                yield return dbm.StartCoroutine(SystemDialog.confirmDialog(dbm.localeString("connection", "retry"), string.Empty));
                
                // wait a little and retry send
                yield return new WaitForSeconds(0.5f);

            } else {
                break;
            }
        }

        // 에러 있을시 에러에 맞는 처리
        if (_isTimeOut) {    // Fake timeout error
            result = new ResponseType(false
                , (int)ResponseType.ErrorType.timeout
                , dbm.localeString("connection", "timeout")
                , null
            );
        } else if (!string.IsNullOrEmpty(www.error)) {   // Connection error
            // A connection error is passed to ResponseType as a string in place of the response
            // text.
            result = new ResponseType(dbm, www.error);
        
        } else {    // Success
            result = new ResponseType(dbm, www.text);        
        }
    }

    //========================================
    // Utility Methods
    //========================================
    // 에러메시지 변환 메서드
    public virtual string getErrorMessage() {
        string errorMsg;

        // The numeric type is cast to the enum, and its name becomes the locale key; codes outside
        // the enum fall back to the server's own message.
        if (System.Enum.IsDefined(typeof(ResponseType.ErrorType), result.type))
            errorMsg = dbm.localeString("connection", ((ResponseType.ErrorType)result.type).ToString());
        else
            errorMsg = result.message;

        // add debug message
        errorMsg += "<p>(" + apiDebugCode + "-" + (DatabaseManager.now / 1000);
        if (dbm.userInfo == null)
            errorMsg += " showID error";
        else if (dbm.userInfo.showId > 0)
            errorMsg += "-" + dbm.userInfo.showId;
        errorMsg += ")";

        return errorMsg;
    }

    public static string encrypt(string plaintext) {
        // createEncryptor replaces both transforms, so it is called again only when a transform is
        // missing or can't be reused.
        if (encryptor == null || !encryptor.CanReuseTransform) {
            createEncryptor();
        }

        MemoryStream ms = new MemoryStream();
        CryptoStream encStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
        byte[] bytes = Encoding.UTF8.GetBytes(plaintext);
        encStream.Write(bytes, 0, bytes.Length);
        encStream.FlushFinalBlock();

        // BitConverter gives "0A-FF"; removing dashes yields "0AFF", two uppercase hex characters
        // per byte. With PKCS7, a 2-byte plaintext pads to 16 bytes, or 32 characters.
        return System.BitConverter.ToString(ms.ToArray()).Replace("-", string.Empty);
    }

    public static string decrypt(string ciphertext, bool scrapUnencryptedText = false) {
        if (decryptor == null || !decryptor.CanReuseTransform) {
            createEncryptor();
        }

        // Each byte takes two characters. An odd length makes the final Substring throw; for
        // "abc", i = 2 reads past the end.
        byte[] bytes = new byte[ciphertext.Length / 2];

        for (int i = 0; i < ciphertext.Length; i += 2) {
            try {
                bytes[i / 2] = System.Convert.ToByte(ciphertext.Substring(i, 2), 16);
            } catch {
                // Input that isn't valid hex is treated as unencrypted: it is returned unchanged,
                // or as an empty string when scrapUnencryptedText is set.
                return scrapUnencryptedText ? string.Empty : ciphertext;
            }
        }
        MemoryStream ms = new MemoryStream(bytes);
        CryptoStream decStream = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
        // Sized to the ciphertext, which is never shorter than the plaintext. After padding is
        // removed, the unused tail stays zero. For example, 16 bytes decrypting to 2 leaves 14
        // zeros, which TrimEnd strips.
        byte[] resultBytes = new byte[bytes.Length];
        decStream.ReadAtLeast(resultBytes, resultBytes.Length, false); // .NET's Read may stop a block short

        string result = Encoding.UTF8.GetString(resultBytes);
        result = result.TrimEnd(('\0'));

        return result;
    }

    /// <summary>
    /// Builds both transforms from one cipher, so decrypt calling this also refreshes the encryptor
    /// on that thread.
    /// </summary>
    private static void createEncryptor() {
        RijndaelManaged cipher = new RijndaelManaged();
        byte[] keyBytes = Encoding.UTF8.GetBytes(keyString);
        byte[] ivBytes = new byte[16];
        cipher.Key = keyBytes;
        cipher.IV = ivBytes;
        cipher.Padding = PaddingMode.PKCS7;

        encryptor = cipher.CreateEncryptor();
        decryptor = cipher.CreateDecryptor();
    }

    //========================================
    // Enumerable constants
    //========================================
    public enum Status {
        waiting = 0,
        executing,
        completed
    };

}
