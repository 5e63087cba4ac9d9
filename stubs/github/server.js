// Stand-in for GitHub's REST API as GitHubUpdater (Octokit) uses it: repository contents (a file with its
// base64 content, a folder listing), raw downloads of the listed files, and new issues (kept in issues.jsonl).
// Files come from ./content; Octokit given a base address other than github.com calls <base>/api/v3/.
const http = require('http'), fs = require('fs'), path = require('path'), crypto = require('crypto')

const env = process.env
const port = +(env.GITHUB_PORT || 4568)
const repo = env.GITHUB_REPO || 'example-developer/Centurion'
const root = path.resolve(env.GITHUB_CONTENT || path.join(__dirname, 'content'))
const issuesFile = env.GITHUB_ISSUES || path.join(__dirname, 'issues.jsonl')

function send (res, status, body, type = 'application/json; charset=utf-8') {
  res.writeHead(status, { 'Content-Type': type })
  res.end(Buffer.isBuffer(body) ? body : JSON.stringify(body, null, 2))
}

// GitHub's description of one file or folder; files carry their content when asked for singly
function entry (base, rel, withContent) {
  const file = path.join(root, rel), stat = fs.statSync(file), isFile = stat.isFile()
  const data = isFile ? fs.readFileSync(file) : null
  const sha = crypto.createHash('sha1').update(isFile ? Buffer.concat([Buffer.from(`blob ${data.length}\0`), data]) : rel).digest('hex')
  const e = {
    name: path.basename(rel), path: rel, sha, size: isFile ? data.length : 0, type: isFile ? 'file' : 'dir',
    url: `${base}/api/v3/repos/${repo}/contents/${rel}`, html_url: `${base}/${repo}/${isFile ? 'blob' : 'tree'}/main/${rel}`,
    git_url: `${base}/api/v3/repos/${repo}/git/${isFile ? 'blobs' : 'trees'}/${sha}`,
    download_url: isFile ? `${base}/raw/${repo}/main/${rel}` : null,
  }
  if (isFile && withContent) Object.assign(e, { encoding: 'base64', content: data.toString('base64').replace(/.{60}/g, '$&\n') })
  return e
}

http.createServer((req, res) => {
  const base = `http://${req.headers.host}`
  const url = decodeURIComponent(new URL(req.url, base).pathname)
  const m = url.match(/^(?:\/api\/v3\/repos\/([^/]+\/[^/]+)\/(contents|issues)|\/raw\/([^/]+\/[^/]+)\/main)(?:\/+(.*?))?\/*$/)
  if (!m || (m[1] || m[3]) !== repo) return send(res, 404, { message: 'Not Found' })
  const rel = m[4] || '', file = path.join(root, rel)
  if (m[2] === 'issues' && req.method === 'POST') {
    let body = ''
    req.on('data', c => { body += c }).on('end', () => {
      let sent
      try { sent = JSON.parse(body) } catch { return send(res, 400, { message: 'Problems parsing JSON' }) }
      if (!sent.title) return send(res, 422, { message: 'Validation Failed' })
      const number = fs.existsSync(issuesFile) ? fs.readFileSync(issuesFile, 'utf8').split('\n').filter(Boolean).length + 1 : 1
      const now = new Date().toISOString().replace(/\.\d+/, '')
      const issue = { id: number, number, title: sent.title, body: sent.body ?? null, state: 'open', labels: [], assignees: [],
        url: `${base}/api/v3/repos/${repo}/issues/${number}`, html_url: `${base}/${repo}/issues/${number}`,
        comments: 0, created_at: now, updated_at: now, user: { login: repo.split('/')[0] } }
      fs.appendFileSync(issuesFile, JSON.stringify(issue) + '\n')
      send(res, 201, issue)
    })
    return
  }
  if (req.method !== 'GET' || m[2] === 'issues' || !file.startsWith(root) || !fs.existsSync(file))
    return send(res, 404, { message: 'Not Found' })
  const isDir = fs.statSync(file).isDirectory()
  if (m[3] || (!isDir && /raw/.test(req.headers.accept || ''))) return isDir ? send(res, 404, { message: 'Not Found' }) : send(res, 200, fs.readFileSync(file), 'application/octet-stream')
  send(res, 200, isDir ? fs.readdirSync(file).map(n => entry(base, path.posix.join(rel, n))) : entry(base, rel, true))
}).listen(port, '127.0.0.1', () => console.log(`GitHub API stand-in on http://127.0.0.1:${port}/ serving ${root} as ${repo}`))
