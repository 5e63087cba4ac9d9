// Stand-in for the NAS's web API (DSM on port 5001) as far as the program uses it: MainWindow.LogIn's
// wake-up call GET /webapi/entry.cgi?api=SYNO.API.Info&version=1&method=query. HTTPS with a self-signed
// certificate for localhost/127.0.0.1 (plus NAS_SAN, e.g. "IP:192.168.1.10"), made with openssl at first start in ./tls.
const https = require('https'), fs = require('fs'), path = require('path'), { execFileSync } = require('child_process')

const port = +(process.env.NAS_PORT || 5001)
const tls = path.join(__dirname, 'tls'), key = path.join(tls, 'nas.key'), cert = path.join(tls, 'nas.crt')
if (!fs.existsSync(cert)) {
  fs.mkdirSync(tls, { recursive: true })
  execFileSync('openssl', ['req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '825', '-keyout', key, '-out', cert,
    '-subj', '/CN=localhost', '-addext', 'subjectAltName=DNS:localhost,IP:127.0.0.1' + (process.env.NAS_SAN ? ',' + process.env.NAS_SAN : '')], { stdio: 'ignore' })
}

// the APIs this stand-in answers, as SYNO.API.Info lists them
const apis = { 'SYNO.API.Info': { maxVersion: 1, minVersion: 1, path: 'entry.cgi', requestFormat: 'JSON' } }

https.createServer({ key: fs.readFileSync(key), cert: fs.readFileSync(cert) }, (req, res) => {
  const url = new URL(req.url, 'https://localhost'), q = url.searchParams, info = apis[q.get('api')]
  const reply = (status, body) => { res.writeHead(status, { 'Content-Type': 'application/json; charset=utf-8' }); res.end(JSON.stringify(body)) }
  if (url.pathname !== '/webapi/entry.cgi') return reply(404, { error: { code: 404 }, success: false })
  // DSM's codes: 102 no such API, 103 no such method, 104 version not supported
  if (!info) return reply(200, { error: { code: 102 }, success: false })
  if (q.get('method') !== 'query') return reply(200, { error: { code: 103 }, success: false })
  if (!(+q.get('version') >= info.minVersion && +q.get('version') <= info.maxVersion)) return reply(200, { error: { code: 104 }, success: false })
  const wanted = (q.get('query') || 'ALL').split(',')
  reply(200, { data: Object.fromEntries(Object.entries(apis).filter(([name]) => wanted.includes('ALL') || wanted.includes(name))), success: true })
}).listen(port, () => console.log(`NAS web API stand-in on https://0.0.0.0:${port}/webapi/entry.cgi, certificate ${cert}`))
