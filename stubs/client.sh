#!/bin/sh
# Stand-in for the installed client: it only shows that it was started.
echo "Stand-in client started" | tee -a "${STUB_RUN_DIR:-/tmp}/client.log"
