/*
 * Holds proxy settings as four strings plus an enabled flag, and turns them into a
 * System.Net.WebProxy on demand. CreateProxy returns null unless the flag is set and host and port
 * are both non-empty. Otherwise it builds one proxy on the first such call, stores it in the proxy
 * field and returns that same instance on later calls.
 */
using System;
using System.Net;

internal sealed class ProxySettings {
    private string host;
    private string port;
    private string userName;
    private string password;
    private bool enabled;
    /// <summary>
    /// Built lazily by CreateProxy and never reset here. Setter calls made after the first
    /// successful build do not change the proxy that is returned.
    /// </summary>
    private System.Net.WebProxy proxy;

    internal ProxySettings() {
    }

    internal ProxySettings(bool useProxy, string proxyAddress, string proxyPort, string proxyUserName, string proxyPassword) {
        this.host = proxyAddress;
        this.port = proxyPort;
        this.userName = proxyUserName;
        this.password = proxyPassword;
        this.enabled = useProxy;
    }

    // Methods
    internal string ProxyHost() {
        return this.host;
    }

    internal void ProxyHost(string value) {
        this.host = value;
    }

    internal string ProxyPort() {
        return this.port;
    }

    internal void ProxyPort(string value) {
        this.port = value;
    }

    internal string ProxyUser() {
        return this.userName;
    }

    internal void ProxyUser(string value) {
        this.userName = value;
    }

    internal string ProxyPassword() {
        return this.password;
    }

    internal void ProxyPassword(string value) {
        this.password = value;
    }

    internal bool IsEnabled() {
        return this.enabled;
    }

    internal void SetEnabled(bool value) {
        this.enabled = value;
    }

    internal WebProxy CreateProxy() {
        // This check runs before the cache on every call. Disabling the flag, or clearing host or
        // port, makes later calls return null even when a proxy is already cached.
        if ((!this.enabled || (this.host == null)) || ((this.host.Length == 0) || (this.port == null) || (this.port.Length == 0))) {
            return null;
        }
        if (this.proxy == null) {
            // A host or port that does not form a valid address makes the Uri constructor throw
            // UriFormatException before anything is cached, so every such call throws.
            Uri address = new Uri(StringTable.LookupString(130629171) + this.host + StringTable.LookupString(130615524) + this.port);
            this.proxy = new System.Net.WebProxy();
            this.proxy.Address = address;
            // Credentials are attached only when user name and password are both non-empty. With
            // either one null or empty, the proxy carries no credentials.
            if ((((this.userName != null) && (this.userName.Length > 0)) && (this.password != null)) && (this.password.Length > 0)) {
                this.proxy.Credentials = new System.Net.NetworkCredential(this.userName, this.password);
            }
            // Requests to local addresses skip the proxy.
            this.proxy.BypassProxyOnLocal = true;
        }
        return this.proxy;
    }
}
