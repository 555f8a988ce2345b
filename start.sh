#!/usr/bin/env bash
# Starts MelvoZa with its database and stand-ins: MariaDB (database "melvoza", user "melvoza"), the search
# stand-in (127.0.0.1:9200), the database-init stand-in (127.0.0.1:8785), the licence-server stand-in (127.0.0.1:8790), the mail
# stand-in (SMTP, 127.0.0.1:25), the push stand-in (GeTui, 127.0.0.1:8791), the transport stand-in (127.0.0.1:6261), the DRM encryption engine stand-in (127.0.0.1:8793), the WeChat/DingTalk sign-in stand-in (127.0.0.1:8792), the converter stand-in, then the server on ports 80 and 5002.
# Settings: MelvoZa.WebApiServer/appsettings.json (environment variables override, e.g. ConnectionStrings__MelvoZa).
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
DATA=${MELVOZA_DATA:-$ROOT/.run}
mkdir -p "$DATA"

if ! command -v soffice >/dev/null 2>&1; then
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends libreoffice-writer-nogui >/dev/null
fi
service mariadb start >/dev/null
mysql -e "CREATE DATABASE IF NOT EXISTS melvoza CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'melvoza'@'127.0.0.1' IDENTIFIED BY 'melvoza';
  CREATE USER IF NOT EXISTS 'melvoza'@'localhost' IDENTIFIED BY 'melvoza';
  GRANT ALL ON melvoza.* TO 'melvoza'@'127.0.0.1'; GRANT ALL ON melvoza.* TO 'melvoza'@'localhost';"

dotnet build MelvoZa.sln -c Release -v q -nologo
DataPath="$DATA/search" nohup dotnet stubs/Elasticsearch/bin/Release/net10.0/ElasticsearchStandin.dll --urls http://127.0.0.1:9200 > "$DATA/search.log" 2>&1 &
nohup dotnet stubs/DatabaseInit/bin/Release/net10.0/DatabaseInitStandin.dll --urls http://127.0.0.1:8785 > "$DATA/dbinit.log" 2>&1 &
nohup dotnet stubs/LicenseServer/bin/Release/net10.0/LicenseServerStandin.dll --urls http://127.0.0.1:8790 > "$DATA/license.log" 2>&1 &
nohup dotnet stubs/Smtp/bin/Release/net10.0/SmtpStandin.dll --Port 25 --MailPath "$DATA/mail" > "$DATA/smtp.log" 2>&1 &
DataPath="$DATA/push" nohup dotnet stubs/GeTui/bin/Release/net10.0/GeTuiStandin.dll --urls http://127.0.0.1:8791 > "$DATA/push.log" 2>&1 &
nohup dotnet stubs/Transport/bin/Release/net10.0/TransportStandin.dll --urls http://127.0.0.1:6261 > "$DATA/transport.log" 2>&1 &
DataPath="$DATA/drm" nohup dotnet stubs/Drm/bin/Release/net10.0/DrmStandin.dll --urls http://127.0.0.1:8793 > "$DATA/drm.log" 2>&1 &
nohup dotnet stubs/WeChat/bin/Release/net10.0/WeChatStandin.dll --urls http://127.0.0.1:8792 > "$DATA/wechat.log" 2>&1 &
ConnectionStrings__MelvoZa=${ConnectionStrings__MelvoZa:-"Server=127.0.0.1;Port=3306;Database=melvoza;User ID=melvoza;Password=melvoza;"} StorageRoot=${StorageRoot:-$DATA/storage} \
  nohup dotnet stubs/Converter/bin/Release/net10.0/ConverterStandin.dll > "$DATA/converter.log" 2>&1 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT

cd MelvoZa.WebApiServer/bin/Release/net10.0
StorageRoot=${StorageRoot:-$DATA/storage} dotnet MelvoZa.WebApiServer.dll
