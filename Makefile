# Builds bootloader_host.exe, its stand-ins, the plugin example and the tests into out/ (the
# install layout: out/bin/bootloader_host.exe), then `make test` runs the tests under Xvfb.
XBUILD = xbuild /nologo /verbosity:minimal /p:Configuration=Release
SHELL = /bin/bash
OUT = $(CURDIR)/out

.PHONY: all test clean

all:
	$(MAKE) -C stubs/cybootloaderutils OUT=$(OUT)/bin
	$(XBUILD) stubs/Framework/Framework.csproj
	$(XBUILD) src/bootloader_host.csproj
	$(XBUILD) examples/PluginHost/PluginHost.csproj
	$(XBUILD) tests/BootLoaderHost.Tests/BootLoaderHost.Tests.csproj

# Settings and the simulated target's flash file go to a fresh home folder under out/.
test: all
	rm -rf $(OUT)/home && mkdir -p $(OUT)/home
	@cd $(OUT)/tests && env -u XDG_CONFIG_HOME -u XDG_DATA_HOME HOME=$(OUT)/home \
		LD_LIBRARY_PATH=$(OUT)/bin xvfb-run -a nunit-console -nologo -noshadow BootLoaderHost.Tests.dll \
		| tee $(OUT)/tests/nunit.log; status=$${PIPESTATUS[0]}; \
		sed -n 's/^Tests run: \([0-9]*\), Errors: \([0-9]*\), Failures: \([0-9]*\).*/echo "$$((\1-\2-\3)) passed, $$((\2+\3)) failed"/p' $(OUT)/tests/nunit.log | sh; \
		exit $$status

clean:
	rm -rf out stubs/Framework/obj src/obj examples/PluginHost/obj tests/BootLoaderHost.Tests/obj
