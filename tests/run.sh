#!/bin/bash
# Builds the site, serves a copy of it as start.sh does on other loopback ports, and checks sign-in and uploads over HTTP.
cd "$(dirname "$0")/.."
dotnet build src -nologo -v q || exit 1
tmp=$(mktemp -d) && site=$tmp/site && cp -r src "$site" && rm -rf "$site/UploadFiles"
PORT=8181 FCGI_PORT=9181 ./start.sh "$site" > "$tmp/server.log" 2>&1 &
server=$!
trap 'kill $server; wait; rm -rf "$tmp"' EXIT
url=http://127.0.0.1:8181 passed=0 failed=0 png=tests/white.png
for i in $(seq 60); do curl -sf -o "$tmp/login.html" $url/Login.aspx && break; sleep 1; done
t() { if eval "$2"; then passed=$((passed+1)); else failed=$((failed+1)); echo "FAIL: $1"; fi; }
field() { sed -n "s/.*id=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$tmp/login.html"; }
setting() { sed -i "s|<$2>[^<]*<|<$2>$3<|" "$site/Config/$1.config"; }
upload() { curl -s -b "$tmp/jar" -F "upload=@$1" $url/Upload.aspx | sed -n "s/.*callFunction(1, '\([^']*\)'.*/\1/p"; }
saved() { u=$(upload "$1") && [[ $u =~ ^/UploadFiles/$2[0-9]+\.${1##*.}$ ]] && cmp -s "$1" <(curl -s $url$u); }

t "not signed in: sent to Login.aspx, nothing saved" 'curl -si -F upload=@$png $url/Upload.aspx | grep -q "^Location: /Login.aspx" && [ ! -e $site/UploadFiles ]'
curl -s -c "$tmp/jar" --data-urlencode "__VIEWSTATE=$(field __VIEWSTATE)" --data-urlencode "__EVENTVALIDATION=$(field __EVENTVALIDATION)" \
  -d UserName=editor -d Password=editor-upload -d LoginButton=x $url/Login.aspx > /dev/null
echo text > "$tmp/note.txt" && cp $png "$tmp/noext" && cp "$tmp/note.txt" "$tmp/note.aspx" && cp $png "$tmp/UP.PNG"
month=$(date +%Y/%-m)
t "PNG sorted by type and date, its URL serves it" 'saved $png UserUpload/png/$month/'
t "text file sorted by type and date" 'saved $tmp/note.txt UserUpload/txt/$month/'
t "no extension or a page's: no script, nothing saved" '[ -z "$(upload $tmp/noext)$(upload $tmp/note.aspx)" ] && [ ! -e $site/UploadFiles/UserUpload/noext ] && [ ! -e $site/UploadFiles/UserUpload/aspx ]'

setting Water IsUsed true
logo=$site$(upload $png)
t "logo watermark: WaterTemp copy is the upload" 'cmp -s $png ${logo/UserUpload/WaterTemp}'
t "upper-case PNG watermarked too" 'u=$(upload $tmp/UP.PNG) && [ -f $site$u ] && ! cmp -s $png $site$u'
setting Water WaterClass 2
text=$site$(upload $png)
t "watermarks change the image, each its own way" '! cmp -s $png $logo && ! cmp -s $png $text && ! cmp -s $logo $text'
t "text watermark: WaterTemp copy is the upload" 'cmp -s $png ${text/UserUpload/WaterTemp}'
t "watermark on: text file saved unchanged" 'saved $tmp/note.txt UserUpload/txt/$month/'

setting Site EnableUploadFiles false
t "sorting off: watermarked in UploadFiles itself" 'u=$(upload $png) && [[ $u =~ ^/UploadFiles/[0-9]+\.png$ ]] && ! cmp -s $png $site$u'
setting Water IsUsed false
t "sorting off: saved in UploadFiles itself" 'saved $png ""'
echo "$passed passed, $failed failed"
[ $failed = 0 ]
